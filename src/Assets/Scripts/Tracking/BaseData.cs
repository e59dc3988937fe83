/*
 * Serializable base for tracking payloads, holding an integer type id exposed through the DataType
 * property.
 */
using System;
using UnityEngine;

namespace Melmera.Tracking
{
    [Serializable]
    public class BaseData
    {
        [SerializeField, Tooltip("unique data type id")]
        private int dataType;

        public int DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                dataType = value;
            }
        }
    }
}
