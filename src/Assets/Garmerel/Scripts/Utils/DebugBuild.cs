using System;

namespace Garmerel.Utils
{
#if !UNITY_EDITOR
    [Obsolete("Debug.Break can't be used: UNITY_EDITOR is not defined")]
#endif
    public sealed class DebugBuild : System.Attribute
    {
        public string desc;
        public DebugBuild(string _desc)
        {
            this.desc = _desc;
        }
    }
}
