/*
 * Declares a serializable parameterless UnityEvent field so the Inspector can hold click handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CustomToggle : MonoBehaviour
{
    [SerializeField]
    public myToggleEvent OnClick;
    [Serializable]
    public class myToggleEvent : UnityEvent { }
}
