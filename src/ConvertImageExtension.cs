/*
 * Declares an empty MonoBehaviour component with no fields, methods or message handlers.
 */
using UnityEngine;

public class ConvertImageExtension : MonoBehaviour
{
}
