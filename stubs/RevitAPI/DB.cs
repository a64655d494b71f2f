// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB): only what the project's code
// calls. Nothing is rendered (an image export writes a blank image) and no model is read from a
// file: a Document is an in-memory store of elements keyed by ElementId, FilteredElementCollector
// filters that store, and transactions start, commit and roll back (a roll-back restores the set of
// elements). Elements, categories and parameters hold plain
// values; members whose result the code only passes on return a plain value. Additions for setting
// up a model the way the host would: public constructors and setters, Document.AddElement (puts an
// element into the store and gives it an id) and Element.AddParameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(int id) { Value = id; }
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInParameter parameterId) { Value = (int)parameterId; }
        public ElementId(BuiltInCategory categoryId) { Value = (int)categoryId; }

        public static ElementId InvalidElementId => new ElementId(-1);

        public long Value { get; }
        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ElementId other) => other is null ? 1 : Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public static bool operator <(ElementId a, ElementId b) => a.CompareTo(b) < 0;
        public static bool operator >(ElementId a, ElementId b) => a.CompareTo(b) > 0;
    }

    public class Element : IDisposable
    {
        private List<Parameter> _parameters = new List<Parameter>();
        private string _name = string.Empty;

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; internal set; } = string.Empty;
        public virtual string Name { get => _name; set => _name = value; }
        public Category Category { get; set; }
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        public DesignOption DesignOption { get; set; }
        public Location Location { get; set; }
        /// <summary>Stand-in for the element's extent, the same in every view.</summary>
        public BoundingBoxXYZ Extent { get; set; }
        public BoundingBoxXYZ get_BoundingBox(View view) => Extent;
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public bool IsValidObject => Document != null && Document.IsValidObject && Document.GetElement(Id) == this;
        public ParameterSet Parameters => new ParameterSet(_parameters);
        public ParameterMap ParametersMap => new ParameterMap(_parameters);

        public ElementId GetTypeId() => TypeId;
        public virtual ElementId ChangeTypeId(ElementId typeId)
        {
            TypeId = typeId;
            return typeId;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            var parameter = _parameters.FirstOrDefault(x => x.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);
            if (parameter == null)
            {
                parameter = new Parameter(new InternalDefinition(parameterId.ToString(), parameterId), StorageType.String);
                _parameters.Add(parameter);
            }
            return parameter;
        }

        public Parameter LookupParameter(string name) => _parameters.FirstOrDefault(x => x.Definition.Name == name);

        /// <summary>Adds a parameter to this element (as the host does when it binds one).</summary>
        public Parameter AddParameter(string name, StorageType storageType)
        {
            var parameter = new Parameter(new InternalDefinition(name, BuiltInParameter.INVALID), storageType);
            _parameters.Add(parameter);
            return parameter;
        }

        public ICollection<ElementId> GetValidTypes()
        {
            var type = Document?.GetElement(TypeId);
            return type == null ? new List<ElementId>() : Document.Elements.Where(e => e.GetType() == type.GetType()).Select(e => e.Id).ToList();
        }

        public IList<ElementId> GetDependentElements(ElementFilter filter)
            => Document?.Elements.Where(e => e.OwnerViewId == Id || e.GroupId == Id || e.TypeId == Id)
                   .Where(e => filter == null || filter.PassesFilter(e)).Select(e => e.Id).ToList()
               ?? new List<ElementId>();
        public IList<ElementId> GetMonitoredLinkElementIds() => new List<ElementId>();

        /// <summary>A detached copy of this element with its own parameters (what copying between documents starts from).</summary>
        internal virtual Element Copy()
        {
            var copy = (Element)MemberwiseClone();
            copy.Document = null;
            copy.Id = ElementId.InvalidElementId;
            copy._parameters = _parameters.Select(p => p.Copy()).ToList();
            return copy;
        }

        public void Dispose() { }
    }

    public class ElementType : Element
    {
        public virtual string FamilyName { get; set; } = string.Empty;
        public virtual bool CanBeCopied => true;

        public virtual ElementType Duplicate(string name)
        {
            var copy = (ElementType)Copy();
            copy.Name = name;
            return Document.AddElement(copy);
        }

        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size) => new System.Drawing.Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
    }

    public abstract class Location { }

    public class LocationPoint : Location
    {
        public XYZ Point { get; set; } = XYZ.Zero;
    }

    public class WorksetId { }

    /// <summary>The in-memory model: elements keyed by ElementId.</summary>
    public class Document : IDisposable
    {
        private readonly Dictionary<long, Element> _elements = new Dictionary<long, Element>();
        private Dictionary<long, Element> _snapshot;
        private long _nextId = 1;

        public Document() : this(null) { }

        public Document(ApplicationServices.Application application)
        {
            Application = application;
            FamilyManager = new FamilyManager(this);
            Create = new Creation.Document(this);
            ProjectInformation = AddElement(new ProjectInfo { Name = "Project Information" });
            IsModified = false;
            application?.Documents.Insert(this);
        }

        internal IEnumerable<Element> Elements => _elements.Values.ToList();
        internal Transaction OpenTransaction { get; set; }

        public ApplicationServices.Application Application { get; }
        public FamilyManager FamilyManager { get; }
        public Creation.Document Create { get; }
        public string Title { get; set; } = string.Empty;
        public string PathName { get; set; } = string.Empty;
        public bool IsFamilyDocument { get; set; }
        public bool IsWorkshared { get; set; }
        public bool IsDetached { get; set; }
        public bool IsLinked { get; set; }
        public bool IsModelInCloud { get; set; }
        public bool IsModified { get; set; }
        public bool IsValidObject { get; private set; } = true;
        public bool IsModifiable => OpenTransaction != null;
        public Guid CreationGUID { get; } = Guid.NewGuid();
        public View ActiveView { get; set; }
        public Family OwnerFamily { get; set; }
        public ProjectInfo ProjectInformation { get; }
        public ModelPath CloudModelPath { get; set; } = ModelPath.EmptyPath;
        public ModelPath CentralModelPath { get; set; } = ModelPath.EmptyPath;

        /// <summary>Puts an element into the store and gives it an id, as the host does when it creates or loads one.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.Value.ToString("x8");
            _elements[element.Id.Value] = element;
            IsModified = true;
            return element;
        }

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id.Value, out var element) ? element : null;

        public ICollection<ElementId> Delete(ElementId id)
        {
            var deleted = new List<ElementId>();
            if (id != null && _elements.Remove(id.Value))
            {
                deleted.Add(id);
                foreach (var dependent in _elements.Values.Where(x => x.OwnerViewId == id || x.TypeId == id).Select(x => x.Id).ToList())
                {
                    deleted.AddRange(Delete(dependent));
                }
                IsModified = true;
            }
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            var deleted = new List<ElementId>();
            foreach (var id in ids.ToList()) deleted.AddRange(Delete(id));
            return deleted;
        }

        /// <summary>The in-memory model keeps no default element types.</summary>
        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId) => ElementId.InvalidElementId;
        public DocumentPreviewSettings GetDocumentPreviewSettings() => PreviewSettings;
        internal DocumentPreviewSettings PreviewSettings { get; } = new DocumentPreviewSettings();

        public ModelPath GetWorksharingCentralModelPath() => CentralModelPath;
        public ModelPath GetCloudModelPath() => CloudModelPath;
        public void Regenerate() { }
        public bool Equals(Document other) => ReferenceEquals(this, other);

        public bool Close(bool saveModified)
        {
            if (saveModified && IsModified) Save();
            Application?.OnDocumentClosing(this);
            IsValidObject = false;
            Application?.Documents.Erase(this);
            Application?.OnDocumentClosed();
            return true;
        }

        public void Save()
        {
            IsModified = false;
            Application?.OnDocumentSaved(this);
        }
        public void SaveAs(string filepath) => SaveAs(filepath, new SaveAsOptions());
        public void SaveAs(ModelPath path, SaveAsOptions options) => SaveAs(ModelPathUtils.ConvertModelPathToUserVisiblePath(path), options);
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            Application?.OnDocumentSavingAs();
            PathName = filepath;
            Title = ModelPathUtils.FileTitle(filepath);
            IsModified = false;
            Application?.OnDocumentSavedAs(this);
        }

        public Document EditFamily(Family family)
        {
            var familyDocument = new Document(Application)
            {
                IsFamilyDocument = true,
                Title = family.Name,
                PathName = family.Name + ".rfa",
                OwnerFamily = family
            };
            return familyDocument;
        }

        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            var name = ModelPathUtils.FileTitle(filename);
            family = _elements.Values.OfType<Family>().FirstOrDefault(x => x.Name == name);
            if (family != null)
            {
                // Already loaded: loaded again only when the options say so.
                return familyLoadOptions != null && familyLoadOptions.OnFamilyFound(true, out _);
            }
            family = AddElement(new Family { Name = name });
            AddElement(new FamilySymbol { Name = name, Family = family });
            return true;
        }

        public Family LoadFamily(Document targetDocument) => LoadFamily(targetDocument, null);
        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions familyLoadOptions)
        {
            var name = OwnerFamily?.Name ?? Title;
            var family = targetDocument._elements.Values.OfType<Family>().FirstOrDefault(x => x.Name == name);
            if (family == null)
            {
                family = targetDocument.AddElement(new Family { Name = name, FamilyCategory = OwnerFamily?.FamilyCategory });
                foreach (var type in FamilyManager.Types.Cast<FamilyType>())
                    targetDocument.AddElement(new FamilySymbol { Name = type.Name, Family = family, Category = family.FamilyCategory });
            }
            else if (familyLoadOptions != null)
            {
                familyLoadOptions.OnFamilyFound(true, out _);
            }
            return family;
        }

        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol) => LoadFamilySymbol(filename, name, null, out symbol);
        public bool LoadFamilySymbol(string filename, string name, IFamilyLoadOptions familyLoadOptions, out FamilySymbol symbol)
        {
            LoadFamily(filename, familyLoadOptions, out var family);
            symbol = null;
            if (family == null) return false;
            symbol = _elements.Values.OfType<FamilySymbol>().FirstOrDefault(x => x.Family == family && x.Name == name)
                     ?? AddElement(new FamilySymbol { Name = name, Family = family, Category = family.FamilyCategory });
            return true;
        }

        /// <summary>
        /// Nothing is rendered: writes a blank square image, PixelSize wide, in the requested format
        /// (PNG, the only one) at the options' FilePath; for a set of views, one image a view, named
        /// FilePath, " - " and the view's name (a sheet's number, " - " and its name).
        /// </summary>
        public void ExportImage(ImageExportOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            var paths = options.ViewsAndSheets.Select(GetElement).OfType<View>()
                .Select(view => view is ViewSheet sheet ? sheet.SheetNumber + " - " + sheet.Name : view.Name)
                .Select(name => System.IO.Path.ChangeExtension(options.FilePath, null) + " - " + string.Join("-", name.Split(System.IO.Path.GetInvalidFileNameChars())) + ".png")
                .DefaultIfEmpty(options.FilePath);
            foreach (var path in paths)
            {
                using (var image = new System.Drawing.Bitmap(options.PixelSize, options.PixelSize))
                {
                    image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
        }

        internal void BeginTransaction(Transaction transaction)
        {
            if (OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("A transaction is already open in this document.");
            OpenTransaction = transaction;
            _snapshot = _snapshot ?? new Dictionary<long, Element>(_elements);
        }

        internal DocumentChangedEventArgs EndTransaction(Transaction transaction, bool commit)
        {
            if (OpenTransaction != transaction) return null;
            DocumentChangedEventArgs changes = null;
            if (_snapshot != null)
            {
                if (commit)
                {
                    var added = _elements.Keys.Where(k => !_snapshot.ContainsKey(k)).Select(k => new ElementId(k)).ToList();
                    var deleted = _snapshot.Keys.Where(k => !_elements.ContainsKey(k)).Select(k => new ElementId(k)).ToList();
                    changes = new DocumentChangedEventArgs(this, added, new List<ElementId>(), deleted, UndoOperation.TransactionCommitted);
                }
                else
                {
                    _elements.Clear();
                    foreach (var pair in _snapshot) _elements[pair.Key] = pair.Value;
                }
            }
            _snapshot = null;
            OpenTransaction = null;
            return changes;
        }

        public void Dispose() { }
    }

    public class Category
    {
        public Category(BuiltInCategory builtInCategory)
        {
            BuiltInCategory = builtInCategory;
            Id = new ElementId(builtInCategory);
            Name = builtInCategory.ToString().StartsWith("OST_") ? builtInCategory.ToString().Substring(4) : builtInCategory.ToString();
        }

        public BuiltInCategory BuiltInCategory { get; }
        public ElementId Id { get; }
        public string Name { get; set; }
        public CategoryType CategoryType { get; set; } = CategoryType.Model;
        public bool IsTagCategory => Name.EndsWith("Tags");
    }

    public class CategorySet { }

    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> _items = new List<Document>();
        public int Size => _items.Count;
        public bool Insert(Document document)
        {
            if (_items.Contains(document)) return false;
            _items.Add(document);
            return true;
        }
        public int Erase(Document document) => _items.Remove(document) ? 1 : 0;
        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class ElementSet { }

    #region Parameters

    public abstract class Definition
    {
        protected Definition(string name) { Name = name; }
        public string Name { get; }
        public ForgeTypeId GetDataType() => DataType ?? new ForgeTypeId();
        public ForgeTypeId DataType { get; set; }
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter) : base(name) { BuiltInParameter = builtInParameter; }
        public BuiltInParameter BuiltInParameter { get; }
        public ElementId Id => new ElementId(BuiltInParameter);
    }

    /// <summary>A parameter holding one plain value.</summary>
    public class Parameter
    {
        private object _value;

        internal Parameter(Definition definition, StorageType storageType)
        {
            Definition = definition;
            StorageType = storageType;
        }

        internal Parameter Copy() => new Parameter(Definition, StorageType) { _value = _value, IsReadOnly = IsReadOnly };

        public Definition Definition { get; }
        public StorageType StorageType { get; set; }
        public ElementId Id => Definition is InternalDefinition d ? d.Id : new ElementId(Math.Abs(Definition.Name.GetHashCode()));
        public bool IsReadOnly { get; set; }
        public bool HasValue => _value != null;

        public string AsString() => _value as string ?? (StorageType == StorageType.String ? _value?.ToString() : null);
        public string AsValueString() => _value?.ToString() ?? string.Empty;
        public int AsInteger() => _value is int i ? i : _value is ElementId id ? id.IntegerValue : 0;
        public double AsDouble() => _value is double d ? d : _value is int i ? i : 0.0;
        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        public bool Set(string value) { _value = value; return !IsReadOnly; }
        public bool Set(int value) { _value = value; return !IsReadOnly; }
        public bool Set(double value) { _value = value; return !IsReadOnly; }
        public bool Set(ElementId value) { _value = value; return !IsReadOnly; }
    }

    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> _items;
        internal ParameterSet(IEnumerable<Parameter> items) { _items = items.ToList(); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>The element's parameters by name.</summary>
    public class ParameterMap : IEnumerable
    {
        private readonly List<Parameter> _items;
        internal ParameterMap(IEnumerable<Parameter> items) { _items = items.ToList(); }
        public bool Contains(string key) => _items.Any(p => p.Definition.Name == key);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this(string.Empty) { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? string.Empty; }
        public string TypeId { get; }
        public bool Equals(ForgeTypeId other) => !(other is null) && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    #endregion

    #region Collector and filters

    /// <summary>Collects the document's elements that pass every filter added to it.</summary>
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document _document;
        private readonly List<Func<Element, bool>> _filters = new List<Func<Element, bool>>();
        private readonly ElementId _viewId;

        public FilteredElementCollector(Document document)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            _viewId = viewId;
            // Elements visible in a view: those it owns and the model elements (not owned by another view).
            _filters.Add(e => !(e is ElementType) && (e.OwnerViewId == viewId || !e.ViewSpecific) && e.Id != viewId);
        }

        private FilteredElementCollector Add(Func<Element, bool> filter)
        {
            _filters.Add(filter);
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => Add(e => type.IsInstanceOfType(e));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Add(e => e.Category != null && e.Category.Id == new ElementId(category));
        public FilteredElementCollector WhereElementIsElementType() => Add(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Add(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsViewIndependent() => Add(e => !e.ViewSpecific);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Add(filter.PassesFilter);
        public FilteredElementCollector OwnedByView(ElementId viewId) => Add(e => e.OwnerViewId == viewId);

        public ICollection<ElementId> ToElementIds() => this.Select(x => x.Id).ToList();

        public IEnumerator<Element> GetEnumerator()
        {
            return _document.Elements.Where(e => _filters.All(f => f(e))).OrderBy(e => e.Id.Value).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }

    public abstract class ElementFilter
    {
        private readonly bool _inverted;
        protected ElementFilter(bool inverted) { _inverted = inverted; }
        protected abstract bool Matches(Element element);
        public bool PassesFilter(Element element) => Matches(element) != _inverted;
    }

    public abstract class ElementQuickFilter : ElementFilter
    {
        protected ElementQuickFilter(bool inverted) : base(inverted) { }
    }

    public abstract class ElementSlowFilter : ElementFilter
    {
        protected ElementSlowFilter(bool inverted) : base(inverted) { }
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        private readonly Type _type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { _type = type; }
        protected override bool Matches(Element element) => _type.IsInstanceOfType(element);
    }

    public class ElementMulticlassFilter : ElementQuickFilter
    {
        private readonly List<Type> _types;
        public ElementMulticlassFilter(IList<Type> types) : this(types, false) { }
        public ElementMulticlassFilter(IList<Type> types, bool inverted) : base(inverted) { _types = types.ToList(); }
        protected override bool Matches(Element element) => _types.Any(t => t.IsInstanceOfType(element));
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        private readonly ElementId _categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { _categoryId = categoryId; }
        protected override bool Matches(Element element) => (element.Category?.Id ?? ElementId.InvalidElementId) == _categoryId;
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly List<ElementId> _categoryIds;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : base(inverted) { _categoryIds = categories.Select(c => new ElementId(c)).ToList(); }
        protected override bool Matches(Element element) => element.Category != null && _categoryIds.Contains(element.Category.Id);
    }

    public class ElementOwnerViewFilter : ElementQuickFilter
    {
        private readonly ElementId _viewId;
        public ElementOwnerViewFilter(ElementId viewId, bool inverted) : base(inverted) { _viewId = viewId; }
        protected override bool Matches(Element element) => element.OwnerViewId == _viewId;
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        protected override bool Matches(Element element) => element is ElementType;
    }

    public class ExclusionFilter : ElementQuickFilter
    {
        private readonly ICollection<ElementId> _ids;
        public ExclusionFilter(ICollection<ElementId> ids) : base(false) { _ids = ids; }
        protected override bool Matches(Element element) => !_ids.Contains(element.Id);
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }
        protected override bool Matches(Element element) => Filters.Any(f => f.PassesFilter(element));
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }
        protected override bool Matches(Element element) => Filters.All(f => f.PassesFilter(element));
    }

    public abstract class ElementLogicalFilter : ElementFilter
    {
        protected ElementLogicalFilter(IList<ElementFilter> filters) : base(false) { Filters = filters.ToList(); }
        protected List<ElementFilter> Filters { get; }
    }

    public class ElementParameterFilter : ElementSlowFilter
    {
        private readonly List<FilterRule> _rules;
        public ElementParameterFilter(FilterRule rule) : this(rule, false) { }
        public ElementParameterFilter(FilterRule rule, bool inverted) : this(new List<FilterRule> { rule }, inverted) { }
        public ElementParameterFilter(IList<FilterRule> rules, bool inverted) : base(inverted) { _rules = rules.ToList(); }
        protected override bool Matches(Element element) => _rules.All(r => r.Matches(element));
    }

    public abstract class FilterRule
    {
        internal abstract bool Matches(Element element);
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        public ElementId Parameter { get; }

        internal Parameter Find(Element element)
            => element.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Id == Parameter);
    }

    public abstract class FilterNumericRuleEvaluator { internal abstract bool Compare(int result); }
    public class FilterNumericEquals : FilterNumericRuleEvaluator { internal override bool Compare(int result) => result == 0; }

    public abstract class FilterStringRuleEvaluator { internal abstract bool Compare(string value, string ruleString); }
    public class FilterStringEquals : FilterStringRuleEvaluator { internal override bool Compare(string value, string ruleString) => string.Equals(value, ruleString, StringComparison.OrdinalIgnoreCase); }

    public class FilterElementIdRule : FilterRule
    {
        private readonly ParameterValueProvider _provider;
        private readonly FilterNumericRuleEvaluator _evaluator;
        private readonly ElementId _value;

        public FilterElementIdRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
        {
            _provider = valueProvider;
            _evaluator = evaluator;
            _value = ruleValue;
        }

        internal override bool Matches(Element element)
        {
            ElementId actual;
            if (_provider.Parameter == new ElementId(BuiltInParameter.ELEM_TYPE_PARAM)) actual = element.GetTypeId();
            else actual = _provider.Find(element)?.AsElementId();
            return actual != null && _evaluator.Compare(actual.CompareTo(_value));
        }
    }

    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider _provider;
        private readonly FilterStringRuleEvaluator _evaluator;
        private readonly string _value;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString)
        {
            _provider = valueProvider;
            _evaluator = evaluator;
            _value = ruleString;
        }

        internal override bool Matches(Element element) => _evaluator.Compare(_provider.Find(element)?.AsString(), _value);
    }

    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value)
            => new FilterElementIdRule(new ParameterValueProvider(parameter), new FilterNumericEquals(), value);
    }

    #endregion

    #region Transactions

    public class Transaction : IDisposable
    {
        private FailureHandlingOptions _failureHandlingOptions = new FailureHandlingOptions();
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name)
        {
            Document = document;
            Name = name;
        }

        protected Document Document { get; }
        public string Name { get; private set; }

        public string GetName() => Name;
        public TransactionStatus GetStatus() => _status;
        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;

        public TransactionStatus Start() => Start(Name);

        public TransactionStatus Start(string name)
        {
            if (_status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has already been started.");
            Name = name;
            Document.BeginTransaction(this);
            _status = TransactionStatus.Started;
            return _status;
        }

        public TransactionStatus Commit() => Commit(_failureHandlingOptions);

        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            var accessor = new FailuresAccessor(Document, this);
            var result = options.Preprocessor?.PreprocessFailures(accessor) ?? FailureProcessingResult.Continue;
            if (result != FailureProcessingResult.ProceedWithRollBack && Document.Application != null)
                result = Document.Application.OnFailuresProcessing(accessor);
            if (result == FailureProcessingResult.ProceedWithRollBack)
            {
                return RollBack(options);
            }
            var changes = Document.EndTransaction(this, true);
            _status = TransactionStatus.Committed;
            options.Finalizer?.OnCommitted(Document, Name);
            if (changes != null) Document.Application?.OnDocumentChanged(changes);
            return _status;
        }

        public TransactionStatus RollBack() => RollBack(_failureHandlingOptions);

        public TransactionStatus RollBack(FailureHandlingOptions options)
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            Document.EndTransaction(this, false);
            _status = TransactionStatus.RolledBack;
            options.Finalizer?.OnRolledBack(Document, Name);
            return _status;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => _failureHandlingOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _failureHandlingOptions = options;

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }

    public class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document, string name)
        {
            _document = document;
            Name = name;
        }

        public string Name { get; private set; }
        public string GetName() => Name;
        public bool IsFailureHandlingForcedModal { get; set; } = true;
        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;
        public TransactionStatus Start() { _status = TransactionStatus.Started; return _status; }
        public TransactionStatus Assimilate() { _status = TransactionStatus.Committed; return _status; }
        public TransactionStatus Commit() { _status = TransactionStatus.Committed; return _status; }
        public TransactionStatus RollBack() { _status = TransactionStatus.RolledBack; return _status; }
        public void Dispose() { }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        internal ITransactionFinalizer Finalizer { get; private set; }
        internal bool ForcedModalHandling { get; private set; } = true;
        internal bool ClearAfterRollback { get; private set; }
        internal bool DelayedMiniWarnings { get; private set; }

        public bool GetForcedModalHandling() => ForcedModalHandling;

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
        public FailureHandlingOptions SetTransactionFinalizer(ITransactionFinalizer finalizer) { Finalizer = finalizer; return this; }
        public FailureHandlingOptions SetForcedModalHandling(bool value) { ForcedModalHandling = value; return this; }
        public FailureHandlingOptions SetClearAfterRollback(bool value) { ClearAfterRollback = value; return this; }
        public FailureHandlingOptions SetDelayedMiniWarnings(bool value) { DelayedMiniWarnings = value; return this; }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public interface ITransactionFinalizer
    {
        void OnCommitted(Document document, string strTransactionName);
        void OnRolledBack(Document document, string strTransactionName);
    }

    /// <summary>The failures of a transaction being committed; the in-memory model raises none.</summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages = new List<FailureMessageAccessor>();

        private readonly FailureHandlingOptions _options;

        internal FailuresAccessor(Document document, Transaction transaction)
        {
            Document = document;
            Transaction = transaction;
            _options = transaction.GetFailureHandlingOptions();
        }

        internal Document Document { get; }
        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();
        public void DeleteAllWarnings() => _messages.RemoveAll(m => m.GetSeverity() == FailureSeverity.Warning);
        public void ResolveFailure(FailureMessageAccessor failure) => _messages.Remove(failure);
        public FailureHandlingOptions GetFailureHandlingOptions() => _options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => Transaction.SetFailureHandlingOptions(options);
        private Transaction Transaction { get; }
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;
        private readonly string _description;

        public FailureMessageAccessor(FailureSeverity severity, string description)
        {
            _severity = severity;
            _description = description;
        }

        public FailureSeverity GetSeverity() => _severity;
        public string GetDescriptionText() => _description;
        public bool HasResolutions() => false;
        public FailureResolutionType CurrentResolutionType { get; private set; }
        public void SetCurrentResolutionType(FailureResolutionType resolutionType) => CurrentResolutionType = resolutionType;
    }

    #endregion
}
