/*
 * Declares SwitchController, a MonoBehaviour component that adds no members of its own.
 */
using System.Security.Cryptography;
using UnityEngine;

public class SwitchController : MonoBehaviour
{
}
