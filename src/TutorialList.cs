/*
 * A screen's list of tutorials, referenced from View.tutorialList.
 */
using UnityEngine;

public class TutorialList : MonoBehaviour
{
}
