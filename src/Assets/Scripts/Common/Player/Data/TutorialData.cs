/*
 * Unity component exposing an inspector-editable array of Vector2 circle sizes.
 */
using UnityEngine;

public class TutorialData : MonoBehaviour
{
    [SerializeField] public Vector2[] circleSizes;
} 
