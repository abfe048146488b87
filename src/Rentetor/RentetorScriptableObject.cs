using UnityEngine;

namespace Rentetor
{
    /// <summary>The studio's base for its ScriptableObject assets.</summary>
    public abstract class RentetorScriptableObject : ScriptableObject
    {
    }
}
