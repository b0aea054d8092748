/*
 * An attribute allowed only on classes that carries a name, set once in the constructor and
 * read-only afterwards; the modifier classes use it for their IDs.
 */
using System;

namespace UnityEngine.UI.ProceduralImage
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : Attribute
    {
        private string name;

        public ModifierID(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
