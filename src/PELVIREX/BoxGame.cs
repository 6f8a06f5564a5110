/*
 * Declares an empty box game component based on MonoBehaviourPELVIREX.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
public class BoxGame: MonoBehaviourPELVIREX
{



}
}
