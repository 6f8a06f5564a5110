/*
 * Marks an object for RenderCanvas: RenderIgnore leaves it out of the rendered picture.
 */
using UnityEngine;

namespace PELVIREX
{
    public class RendererTag : MonoBehaviour
    {
        public enum TagOption { RenderIgnore }

        public TagOption option;
    }
}
