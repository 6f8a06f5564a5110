/*
 * Holds game and getReady references, while Ready and Go have empty bodies.
 */
using UnityEngine;

namespace PELVIREX
{
public class BoxGameAfterAnimation : MonoBehaviour
{
    public BoxGame game;
    public GameObject getReady;

    public void Ready()
    {


    }
public void Go()
    {
    }
}
}
