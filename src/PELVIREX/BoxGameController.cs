/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace PELVIREX
{
public class BoxGameController : MonoBehaviour
{




}
}
