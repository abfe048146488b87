using UnityEngine;

namespace Rentetor.Tools.References
{
    /// <summary>An asset that holds one value.</summary>
    public class Reference<T> : RentetorScriptableObject
    {
        [SerializeField] T _value;
        public T Value { get => _value; set => _value = value; }
    }
}
