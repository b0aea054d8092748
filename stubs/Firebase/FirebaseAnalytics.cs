// Stand-in for Firebase Analytics (Firebase SDK): each logged event is kept in FirebaseAnalytics.Events and written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; }
        public string Value { get; }
        /// <summary>
        /// Only a string value is taken here, while Firebase's Parameter also has constructors for
        /// long and double values.
        /// </summary>
        public Parameter(string name, string value) { Name = name; Value = value; }
        public override string ToString() { return Name + "=" + Value; }
    }

    public record FirebaseEvent(string Name, Parameter[] Parameters);

    public static class FirebaseAnalytics
    {
        public static List<FirebaseEvent> Events = new List<FirebaseEvent>();

        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var kept = (parameters ?? new Parameter[0]).ToArray();
            Events.Add(new FirebaseEvent(name, kept));
            Debug.Log("[Firebase] " + name + (kept.Length > 0 ? " {" + string.Join(", ", kept.Select(p => p.ToString())) + "}" : ""));
        }
    }
}
