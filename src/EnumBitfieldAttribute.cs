/*
 * Marker attribute with no members, usable on serialized fields.
 */
using UnityEngine;

public class EnumBitfieldAttribute : PropertyAttribute { }
