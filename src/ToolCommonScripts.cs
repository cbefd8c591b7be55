/*
 * Declares an empty internal class with no members.
 */
using Bone2D;
using UnityEngine;

internal class ToolCommonScripts  {
}
