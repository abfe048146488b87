using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.ValleLia.Values
{
    /// <summary>An asset that holds a list.</summary>
    public class ListValue<T> : RentetorScriptableObject
    {
        [SerializeField] List<T> _value = new List<T>();
        public List<T> Value => _value;
    }
}
