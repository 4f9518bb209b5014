// The data import (the editor's part): turns the YAML rows under Assets/Resources/ into the database assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.RepresentationModel;
using YamlDotNet.Serialization;

public static class Data
{
    // Each database id, read from Assets/Resources/<id>.yaml and <id>.<part>.yaml, one TextAsset
    // each in m_Data (in name order; no file: no rows). A file is the
    // list message in its YAML form: UnitList, ActionList, LevelList, BuffList,
    // ActionAnimationList, ItemList, RecipeList, ChapterList, PackageList.
    public static void Import()
    {
        Database<CB_Database_Unit, CB_UnitList>("_db_unit");
        Database<CB_Database_Action, CB_ActionList>("_db_action");
        Database<CB_Database_Level, CB_LevelList>("_db_level");
        Database<CB_Database_Buff, CB_Database_BuffList>("_db_buff");
        Database<CB_Database_ActionAnimation, CB_Database_ActionAnimationList>("_db_actionanimation");
        Database<CB_Database_Item, CB_ItemList>("_db_item");
        Database<CB_Database_Recipe, CRecipeList>("_db_recipe");
        Database<CB_Database_Chapter, CB_ChapterList>("_db_chapter");
        Database<CB_Database_Localization, CLocalizationPackageList>("_db_localization");
    }

    static void Database<TDatabase, TList>(string id) where TDatabase : ScriptableObject
    {
        var database = ScriptableObject.CreateInstance<TDatabase>();
        database.name = id;
        var assets = new List<TextAsset>();
        var files = new List<string>(Directory.GetFiles(EngineHost.ResourcesFolder, id + ".*yaml"));
        files.Sort((a, b) => string.CompareOrdinal(Path.GetFileNameWithoutExtension(a), Path.GetFileNameWithoutExtension(b)));
        foreach (string file in files)
            assets.Add(EngineHost.NewTextAsset(Path.GetFileNameWithoutExtension(file), ToProtobuf<TList>(File.ReadAllText(file))));
        typeof(TDatabase).GetField("m_Data").SetValue(database, assets);
        EngineHost.RegisterAsset(id, database);
    }

    // YAML → list message → protobuf bytes, as CB_Database_*.Load reads them.
    public static byte[] ToProtobuf<TList>(string yaml)
    {
        var deserializer = new DeserializerBuilder()
            .IgnoreUnmatchedProperties()
            .WithTypeConverter(new CurveConverter())
            .Build();
        object list = deserializer.Deserialize<TList>(yaml);
        var stream = new YamlStream();
        stream.Load(new StringReader(yaml));
        if (list != null && stream.Documents.Count > 0)
            SetParams(list, stream.Documents[0].RootNode);
        using (var bytes = new MemoryStream())
        {
            if (list != null)
                ProtoBuf.Serializer.Serialize(bytes, list);
            return bytes.ToArray();
        }
    }

    // Walks the rows beside their YAML nodes and sets every CSON member (the "Param" mappings,
    // YamlIgnore'd or not) from its node with the game's own CSON.LoadCSONByYaml.
    static void SetParams(object obj, YamlNode node)
    {
        var list = obj as IList;
        var sequence = node as YamlSequenceNode;
        if (list != null && sequence != null)
        {
            for (int i = 0; i < list.Count && i < sequence.Children.Count; i++)
                SetParams(list[i], sequence.Children[i]);
            return;
        }
        var mapping = node as YamlMappingNode;
        if (obj == null || mapping == null || obj is string)
            return;
        foreach (var p in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            var member = p.GetCustomAttribute<YamlMemberAttribute>();
            YamlNode child;
            if (p.GetIndexParameters().Length > 0 || !mapping.Children.TryGetValue(new YamlScalarNode(member != null && member.Alias != null ? member.Alias : p.Name), out child))
                continue;
            if (p.PropertyType == typeof(CSON))
                p.SetValue(obj, CSON.LoadCSONByYaml(child));
            else if (!p.PropertyType.IsValueType && p.GetCustomAttribute<YamlIgnoreAttribute>() == null)
                SetParams(p.GetValue(obj), child);
        }
    }

    // Level curves are written as their ToString prints them: "value|level ~ value|level" (a
    // value without a level stands at int.MinValue, which ToString leaves out), and stored after
    // Precalc, whose end sentinels ToString leaves out too. CSON members are skipped here and set
    // by SetParams.
    class CurveConverter : IYamlTypeConverter
    {
        public bool Accepts(Type type)
        {
            return typeof(CMath.ILevelCurve).IsAssignableFrom(type) || type == typeof(CSON);
        }

        public object ReadYaml(IParser parser, Type type)
        {
            if (type == typeof(CSON))
            {
                parser.SkipThisAndNestedEvents();
                return null;
            }
            var curve = Activator.CreateInstance(type);
            Type valueType = (Type)type.GetMethod("GetValueType").Invoke(curve, null);
            MethodInfo setValue = type.GetMethod("SetValue");
            foreach (string point in parser.Consume<Scalar>().Value.Split('~'))
            {
                string[] parts = point.Split('|');
                if (parts[0].Trim().Length == 0)
                    continue;
                object value = Convert.ChangeType(parts[0].Trim(), valueType, CultureInfo.InvariantCulture);
                int level = parts.Length > 1 ? int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture) : int.MinValue;
                setValue.Invoke(curve, new object[] { value, level });
            }
            type.GetMethod("Precalc").Invoke(curve, null);
            return curve;
        }

        public void WriteYaml(IEmitter emitter, object value, Type type)
        {
            throw new NotSupportedException();
        }
    }
}
