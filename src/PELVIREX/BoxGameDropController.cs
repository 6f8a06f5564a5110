/*
 * Declares an empty MonoBehaviour that adds no behaviour of its own.
 */
using UnityEngine;

namespace PELVIREX
{
public class BoxGameDropController : MonoBehaviour
{



}
}
