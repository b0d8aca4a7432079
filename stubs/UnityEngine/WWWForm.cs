// Stand-in for Unity's WWWForm: keeps the form's text fields and binary parts for whoever sends it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<(string name, byte[] data, string fileName)> files = new List<(string, byte[], string)>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => files.Add((fieldName, contents, fileName));
    }
}
