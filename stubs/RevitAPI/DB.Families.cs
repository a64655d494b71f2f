// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB, family editing and loading):
// only what the project's code calls. A family document's FamilyManager holds its types and
// parameters as plain values; the host reads them from the family file, so in memory there are none.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FamilyManager
    {
        private readonly Document _document;
        private readonly List<FamilyType> _types = new List<FamilyType>();
        private readonly List<FamilyParameter> _parameters = new List<FamilyParameter>();

        internal FamilyManager(Document document) { _document = document; }

        public FamilyType CurrentType { get; set; }
        public FamilyTypeSet Types => new FamilyTypeSet(_types);
        public FamilyParameterSet Parameters => new FamilyParameterSet(_parameters);

        public FamilyParameter get_Parameter(string name) => _parameters.FirstOrDefault(p => p.Definition.Name == name);
    }

    public class FamilyType
    {
        private readonly Dictionary<FamilyParameter, object> _values = new Dictionary<FamilyParameter, object>();

        internal FamilyType(string name) { Name = name; }

        public string Name { get; internal set; }

        public string AsString(FamilyParameter familyParameter) => _values.TryGetValue(familyParameter, out var v) ? v as string : null;
        public string AsValueString(FamilyParameter familyParameter) => _values.TryGetValue(familyParameter, out var v) ? v?.ToString() : null;
        public int? AsInteger(FamilyParameter familyParameter) => _values.TryGetValue(familyParameter, out var v) && v is int i ? i : (int?)null;
        public ElementId AsElementId(FamilyParameter familyParameter) => _values.TryGetValue(familyParameter, out var v) ? v as ElementId : null;
    }

    public class FamilyTypeSet : IEnumerable
    {
        private readonly List<FamilyType> _items;
        internal FamilyTypeSet(IEnumerable<FamilyType> items) { _items = items.ToList(); }
        public int Size => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
        public FamilyTypeSetIterator ForwardIterator() => new FamilyTypeSetIterator(_items);
    }

    public class FamilyTypeSetIterator : IEnumerator
    {
        private readonly List<FamilyType> _items;
        private int _index = -1;
        internal FamilyTypeSetIterator(List<FamilyType> items) { _items = items; }
        public object Current => _items[_index];
        public bool MoveNext() => ++_index < _items.Count;
        public void Reset() => _index = -1;
    }

    public class FamilyParameter
    {
        internal FamilyParameter(Definition definition, StorageType storageType)
        {
            Definition = definition;
            StorageType = storageType;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }
    }

    public class FamilyParameterSet : IEnumerable
    {
        private readonly List<FamilyParameter> _items;
        internal FamilyParameterSet(IEnumerable<FamilyParameter> items) { _items = items.ToList(); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public interface IFamilyLoadOptions
    {
        bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues);
        bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues);
    }

    public enum FamilySource { Family }
}
