/*
 * Empty marker attribute, applied here to the stencil shader field.
 */
using UnityEngine;


public class ReadOnlyAttribute : PropertyAttribute
{
}
