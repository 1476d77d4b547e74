/*
 * Marker attribute for methods; it carries no data, so only its presence matters.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class EditorButtonAttribute : PropertyAttribute
{
}
