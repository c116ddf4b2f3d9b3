/*
 * Editor-creatable asset holding one TimeOffset value, which defaults to zero.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/EditorConstants", fileName = "EditorConstants", order = 0)]
public class EditorConstants : ScriptableObject
{
    public long TimeOffset = 0L;
}
