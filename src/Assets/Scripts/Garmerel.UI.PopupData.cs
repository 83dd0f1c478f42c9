/*
 * Holds the popup prefabs assigned in the Inspector; PopupDelegate requires this component and
 * picks one of these five prefabs per PopupType.
 */
using System;
using UnityEngine;

namespace Garmerel
{
    namespace UI
    {
        public class PopupData : MonoBehaviour
        {
            public PopupPrefabs prefabs;    
        }

        [System.Serializable]
        public class PopupPrefabs
        {
            public Transform newRecord;
            public Transform beaInfo;
            public Transform questComplete;
            public Transform achievement;
            public Transform tutorial;
        }    
    }
}
