// Stand-in for ArcMap/ArcObjects, which can't be had here: feature classes held in memory,
// with fields, coded-value domains, subtypes and spatial queries that are computed for real.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger,
        esriFieldTypeInteger,
        esriFieldTypeSingle,
        esriFieldTypeDouble,
        esriFieldTypeString,
        esriFieldTypeDate,
        esriFieldTypeOID,
        esriFieldTypeGeometry,
        esriFieldTypeBlob,
        esriFieldTypeRaster,
        esriFieldTypeGUID,
        esriFieldTypeGlobalID
    }

    public enum esriDomainType
    {
        esriDTRange = 1,
        esriDTCodedValue = 2
    }

    public enum esriSpatialRelEnum
    {
        esriSpatialRelUndefined,
        esriSpatialRelIntersects
    }

    public interface IDomain
    {
        esriDomainType Type { get; }
    }

    public interface ICodedValueDomain : IDomain
    {
        int CodeCount { get; }
        string get_Name(int index);
        object get_Value(int index);
    }

    public class CodedValueDomainClass : ICodedValueDomain
    {
        private readonly List<KeyValuePair<object, string>> Codes = new List<KeyValuePair<object, string>>();

        public esriDomainType Type { get { return esriDomainType.esriDTCodedValue; } }
        public int CodeCount { get { return Codes.Count; } }

        public void AddCode(object Value, string Name)
        {
            Codes.Add(new KeyValuePair<object, string>(Value, Name));
        }

        public string get_Name(int index) { return Codes[index].Value; }
        public object get_Value(int index) { return Codes[index].Key; }
    }

    public interface IGeometryDef
    {
        bool HasZ { get; }
    }

    public class GeometryDefClass : IGeometryDef
    {
        public bool HasZ { get; set; }
    }

    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
        IDomain Domain { get; }
        IGeometryDef GeometryDef { get; }
        object DefaultValue { get; }
    }

    public class FieldClass : IField
    {
        public FieldClass(string name, esriFieldType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }
        public esriFieldType Type { get; set; }
        public IDomain Domain { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public object DefaultValue { get; set; }
    }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int Index);
        int FindField(string Name);
    }

    public class FieldsClass : IFields
    {
        private readonly List<IField> List;

        public FieldsClass(IEnumerable<IField> fields)
        {
            List = fields.ToList();
        }

        public int FieldCount { get { return List.Count; } }
        public IField get_Field(int Index) { return List[Index]; }

        public int FindField(string Name)
        {
            return List.FindIndex(F => string.Equals(F.Name, Name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
    }

    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        string GeometryField { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }

    public class SpatialFilterClass : ISpatialFilter
    {
        public string WhereClause { get; set; }
        public IGeometry Geometry { get; set; }
        public string GeometryField { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }
    }

    public interface IFeature
    {
        int OID { get; }
        IGeometry Shape { get; set; }
        IFields Fields { get; }
        object get_Value(int Index);
        void set_Value(int Index, object Value);
        void Store();
        void Delete();
    }

    public interface IRowSubtypes
    {
        int SubtypeCode { get; set; }
        void InitDefaultValues();
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
    }

    public interface IDataset
    {
        string Name { get; }
    }

    public interface IObjectClassInfo2
    {
        bool CanBypassEditSession();
    }

    public interface ISubtypes
    {
        bool HasSubtype { get; }
        int DefaultSubtypeCode { get; }
    }

    public interface IFeatureClass
    {
        IFields Fields { get; }
        string ShapeFieldName { get; }
        esriGeometryType ShapeType { get; }
        int FindField(string Name);
        IFeature CreateFeature();
        IFeature GetFeature(int ID);
        IFeatureCursor Search(IQueryFilter filter, bool Recycling);
        int FeatureCount(IQueryFilter QueryFilter);
    }

    public class FeatureClass : IFeatureClass, IDataset, IObjectClassInfo2, ISubtypes
    {
        internal readonly List<Feature> Features = new List<Feature>();
        private int NextOID = 1;

        public FeatureClass(string name, esriGeometryType shapeType, string shapeFieldName, params IField[] fields)
        {
            Name = name;
            ShapeType = shapeType;
            ShapeFieldName = shapeFieldName;
            Fields = new FieldsClass(fields);
        }

        public string Name { get; private set; }
        public IFields Fields { get; private set; }
        public string ShapeFieldName { get; private set; }
        public esriGeometryType ShapeType { get; private set; }
        public bool BypassEditSession { get; set; }
        public string SubtypeFieldName { get; set; }
        public int DefaultSubtypeCode { get; set; }
        public bool HasSubtype { get { return SubtypeFieldName != null; } }

        public bool CanBypassEditSession() { return BypassEditSession; }
        public int FindField(string Name) { return Fields.FindField(Name); }

        public IFeature CreateFeature()
        {
            return new Feature(this, NextOID++);
        }

        public IFeature GetFeature(int ID)
        {
            Feature F = Features.Find(X => X.OID == ID);
            if (F == null)
                throw new ArgumentException("No feature with OID " + ID + " in " + Name);
            return F;
        }

        /// <summary>
        /// Here Recycling is ignored, and the filter's WhereClause and SpatialRel are never read,
        /// so only the geometry narrows the result and each feature comes back as its own object.
        /// ArcObjects applies the where clause and the relation, and a recycling cursor reuses one
        /// feature object.
        /// </summary>
        public IFeatureCursor Search(IQueryFilter filter, bool Recycling)
        {
            return new FeatureCursor(Features.Where(F => Matches(F, filter)).ToList());
        }

        public int FeatureCount(IQueryFilter QueryFilter)
        {
            return Features.Count(F => Matches(F, QueryFilter));
        }

        private static bool Matches(Feature F, IQueryFilter filter)
        {
            ISpatialFilter SF = filter as ISpatialFilter;
            if (SF == null || SF.Geometry == null)
                return true;
            // Only a circle or a point works as the filter geometry here, since any other shape
            // fails the cast, while ArcObjects accepts polygons, envelopes and other shapes as
            // query geometry.
            CircleClass Circle = SF.Geometry as CircleClass ?? new CircleClass((IPoint)SF.Geometry, 0);
            return F.Shape != null && Circle.Intersects(F.Shape);
        }
    }

    public class Feature : IFeature, IRowSubtypes
    {
        private readonly FeatureClass Class;
        private readonly object[] Values;

        internal Feature(FeatureClass featureClass, int oid)
        {
            Class = featureClass;
            OID = oid;
            // Every value, the OID field's included, starts as DBNull here, while in ArcObjects a
            // feature's OID field reads back its object ID.
            Values = Enumerable.Repeat((object)DBNull.Value, Class.Fields.FieldCount).ToArray();
        }

        public int OID { get; private set; }
        public IFields Fields { get { return Class.Fields; } }

        public IGeometry Shape
        {
            get { return Values[Class.FindField(Class.ShapeFieldName)] as IGeometry; }
            set { Values[Class.FindField(Class.ShapeFieldName)] = value; }
        }

        public int SubtypeCode
        {
            get { return Convert.ToInt32(get_Value(Class.FindField(Class.SubtypeFieldName))); }
            set { set_Value(Class.FindField(Class.SubtypeFieldName), value); }
        }

        public object get_Value(int Index)
        {
            return Values[Index];
        }

        /// <summary>The value is kept in the field's own type; null becomes DBNull.</summary>
        public void set_Value(int Index, object Value)
        {
            if (Value == null || Value is DBNull)
            {
                Values[Index] = DBNull.Value;
                return;
            }
            switch (Fields.get_Field(Index).Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: Value = Convert.ToInt16(Value); break;
                case esriFieldType.esriFieldTypeInteger: Value = Convert.ToInt32(Value); break;
                case esriFieldType.esriFieldTypeDouble: Value = Convert.ToDouble(Value); break;
                case esriFieldType.esriFieldTypeString: Value = Convert.ToString(Value); break;
                case esriFieldType.esriFieldTypeDate: Value = Convert.ToDateTime(Value); break;
                case esriFieldType.esriFieldTypeGUID:
                case esriFieldType.esriFieldTypeGlobalID:
                    Value = Value is IUID ? ((IUID)Value).Value : Value;
                    break;
            }
            Values[Index] = Value;
        }

        public void InitDefaultValues()
        {
            for (int i = 0; i < Fields.FieldCount; i++)
            {
                if (Fields.get_Field(i).DefaultValue != null)
                    set_Value(i, Fields.get_Field(i).DefaultValue);
            }
        }

        public void Store()
        {
            if (!Class.Features.Contains(this))
                Class.Features.Add(this);
        }

        public void Delete()
        {
            Class.Features.Remove(this);
        }
    }

    public class FeatureCursor : IFeatureCursor
    {
        private readonly IEnumerator<Feature> Enumerator;

        public FeatureCursor(List<Feature> features)
        {
            Enumerator = features.GetEnumerator();
        }

        public IFeature NextFeature()
        {
            return Enumerator.MoveNext() ? Enumerator.Current : null;
        }
    }
}
