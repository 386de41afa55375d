/*
 * Stores an InputSystem.InputState as a public field of a component.
 */
using UnityEngine;

public class UIInputHandler : MonoBehaviour
{
    public InputSystem.InputState inputHanlder;
}
