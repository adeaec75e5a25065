// Stand-in for Unity's scene and prefab loading: builds objects from the plain-text scene and prefab files, fills unset serialized fields, and clones object trees for Instantiate.
//
// File format (src/Scenes/<Name>.scene and src/Resources/<path>.prefab), UTF-8 text:
//   Lines starting with '#' are comments; blank lines are skipped. Each depth is indented by 2 spaces.
//   Object line:     <indent>Name [tag=Tag] [layer=5] [active=false]     (a name with spaces is written "in quotes")
//   Component line:  <indent>:TypeName [field=value ...]                  (one level deeper than its object)
//   Values:  12  -3.5  true  false  Word  "quoted text"  -- numbers, bools, strings, enum names
//            @Path/In/Resources   the prefab at that Resources path (as a GameObject, or its component of the field's type)
//            ~Root/Child/Path     the object at that path in the same file (as a GameObject, or its component of the field's type)
//            [N]                  an array or List of length N; its elements are then filled like unset fields
//            [a,b,c]              an array or List of those values
//            (1,2,3)              a Vector2, Vector3, Vector4 or Color
//            none                 a reference left empty (None), also as a list item: the fill below leaves that field as it is
//   Component types are found by simple name in the Game assembly first, then in the stand-ins (":Text" is UnityEngine.UI.Text).
//   A prefab file holds one root object.
//   Example:
//     Canvas
//       :Canvas
//       :GameMainVC buttonBottom=[8] prefabShip=@Prefabs/Ship
//       ShipList
//         :ShipList
//
// After the objects are built and the file's values set, each still-null serialized field (public or [SerializeField], not static,
// not [NonSerialized]) of a game component is filled as Unity's loading would leave it: a GameObject or component field gets a new
// child object named after the field (carrying that component), built the same way down to depth 3; an art field (Sprite, Texture,
// Material, AudioClip ...) gets a blank placeholder; an array or List gets length 10; a string becomes ""; a plain [Serializable]
// class gets a new instance. Only then do Awake and OnEnable run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class SceneLoader
    {
        private sealed class ObjectNode
        {
            public string name;
            public string tag;
            public int layer;
            public bool active = true;
            public readonly List<ComponentNode> components = new List<ComponentNode>();
            public readonly List<ObjectNode> children = new List<ObjectNode>();
        }

        private sealed class ComponentNode
        {
            public string type_name;
            public int line;
            public readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
        }

        private const int FillDepth = 3;
        private const int DefaultArrayLength = 10;
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly object Skip = new object();
        private static Assembly game_assembly;
        private static Dictionary<string, Type> component_types;
        private static readonly Dictionary<string, List<ObjectNode>> parsed_files = new Dictionary<string, List<ObjectNode>>();

        internal static void SetGameAssembly(Assembly assembly)
        {
            game_assembly = assembly;
            component_types = null;
        }

        private static Type FindComponentType(string name)
        {
            if (component_types == null)
            {
                component_types = new Dictionary<string, Type>();
                List<Assembly> assemblies = new List<Assembly>();
                if (game_assembly != null)
                {
                    assemblies.Add(game_assembly);
                }
                assemblies.Add(typeof(SceneLoader).Assembly);
                foreach (Assembly assembly in assemblies)
                {
                    foreach (Type t in assembly.GetTypes())
                    {
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !component_types.ContainsKey(t.Name))
                        {
                            component_types[t.Name] = t;
                        }
                    }
                }
            }
            Type type;
            return component_types.TryGetValue(name, out type) ? type : null;
        }

        // Parsing

        private static List<ObjectNode> Parse(string path)
        {
            List<ObjectNode> roots;
            if (parsed_files.TryGetValue(path, out roots))
            {
                return roots;
            }
            roots = new List<ObjectNode>();
            List<ObjectNode> open = new List<ObjectNode>();
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                string trimmed = line.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                List<string> tokens = Tokenize(trimmed);
                if (trimmed.StartsWith(":"))
                {
                    if (depth < 1 || depth > open.Count)
                    {
                        Debug.LogError(path + ":" + (i + 1) + ": component line without its object");
                        continue;
                    }
                    ComponentNode component = new ComponentNode();
                    component.type_name = tokens[0].Substring(1);
                    component.line = i + 1;
                    for (int t = 1; t < tokens.Count; t++)
                    {
                        int eq = tokens[t].IndexOf('=');
                        if (eq > 0)
                        {
                            component.values.Add(new KeyValuePair<string, string>(tokens[t].Substring(0, eq), tokens[t].Substring(eq + 1)));
                        }
                    }
                    open[depth - 1].components.Add(component);
                    continue;
                }
                if (depth > open.Count)
                {
                    Debug.LogError(path + ":" + (i + 1) + ": object line indented too deep");
                    continue;
                }
                ObjectNode node = new ObjectNode();
                node.name = Unquote(tokens[0]);
                for (int t = 1; t < tokens.Count; t++)
                {
                    int eq = tokens[t].IndexOf('=');
                    string key = eq > 0 ? tokens[t].Substring(0, eq) : tokens[t];
                    string value = eq > 0 ? Unquote(tokens[t].Substring(eq + 1)) : "";
                    if (key == "tag")
                    {
                        node.tag = value;
                    }
                    else if (key == "layer")
                    {
                        node.layer = int.Parse(value, CultureInfo.InvariantCulture);
                    }
                    else if (key == "active")
                    {
                        node.active = bool.Parse(value);
                    }
                }
                open.RemoveRange(depth, open.Count - depth);
                if (depth == 0)
                {
                    roots.Add(node);
                }
                else
                {
                    open[depth - 1].children.Add(node);
                }
                open.Add(node);
            }
            parsed_files[path] = roots;
            return roots;
        }

        // Splits on spaces outside "quotes", (parentheses) and [brackets].
        private static List<string> Tokenize(string line)
        {
            List<string> tokens = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            int parens = 0;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (quoted && ch == '\\' && i + 1 < line.Length)
                {
                    sb.Append(ch).Append(line[++i]);
                    continue;
                }
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && (ch == '(' || ch == '['))
                {
                    parens++;
                }
                else if (!quoted && (ch == ')' || ch == ']'))
                {
                    parens--;
                }
                else if (!quoted && parens == 0 && char.IsWhiteSpace(ch))
                {
                    if (sb.Length > 0)
                    {
                        tokens.Add(sb.ToString());
                        sb.Clear();
                    }
                    continue;
                }
                sb.Append(ch);
            }
            if (sb.Length > 0)
            {
                tokens.Add(sb.ToString());
            }
            return tokens;
        }

        // Splits a [a,b,c] list on the commas outside "quotes" and (parentheses).
        private static List<string> SplitItems(string text)
        {
            List<string> items = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            int parens = 0;
            foreach (char ch in text)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && ch == '(')
                {
                    parens++;
                }
                else if (!quoted && ch == ')')
                {
                    parens--;
                }
                else if (!quoted && parens == 0 && ch == ',')
                {
                    items.Add(sb.ToString().Trim());
                    sb.Clear();
                    continue;
                }
                sb.Append(ch);
            }
            if (sb.Length > 0)
            {
                items.Add(sb.ToString().Trim());
            }
            return items;
        }

        private static string Unquote(string text)
        {
            if (text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"')
            {
                return text;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length - 1)
                {
                    i++;
                    sb.Append(text[i] == 'n' ? '\n' : text[i]);
                }
                else
                {
                    sb.Append(text[i]);
                }
            }
            return sb.ToString();
        }

        // Building

        internal static void LoadScene(string path)
        {
            List<GameObject> roots = Build(path, Parse(path), false);
            foreach (GameObject root in roots)
            {
                if (root.activeInHierarchy)
                {
                    Engine.ActivateTree(root);
                }
            }
        }

        internal static GameObject LoadPrefabAsset(string path)
        {
            List<ObjectNode> roots = Parse(path);
            if (roots.Count == 0)
            {
                return null;
            }
            GameObject asset = Build(path, roots.GetRange(0, 1), true)[0];
            asset.prefab_path = path;
            return asset;
        }

        // A fresh live copy of the prefab file's object: registered, its life cycle not yet run.
        internal static GameObject BuildPrefabInstance(string path)
        {
            return Build(path, Parse(path).GetRange(0, 1), false)[0];
        }

        private static List<GameObject> Build(string path, List<ObjectNode> nodes, bool asset)
        {
            List<GameObject> built = new List<GameObject>();
            List<KeyValuePair<Component, ComponentNode>> components = new List<KeyValuePair<Component, ComponentNode>>();
            List<GameObject> roots = new List<GameObject>();
            foreach (ObjectNode node in nodes)
            {
                roots.Add(CreateObject(path, node, null, built, components));
            }
            foreach (KeyValuePair<Component, ComponentNode> pair in components)
            {
                foreach (KeyValuePair<string, string> value in pair.Value.values)
                {
                    SetMember(path, pair.Value.line, pair.Key, value.Key, value.Value, roots);
                }
            }
            foreach (KeyValuePair<Component, ComponentNode> pair in components)
            {
                try
                {
                    FillFields(pair.Key, pair.Key.gameObject, 0, built, pair.Value.values.FindAll(v => v.Value == "none" || (v.Value.StartsWith("[") && v.Value.EndsWith("]") && SplitItems(v.Value.Substring(1, v.Value.Length - 2)).Contains("none"))).ConvertAll(v => v.Key));
                }
                catch (Exception e)
                {
                    Debug.LogError(path + ":" + pair.Value.line + ": " + e);
                }
            }
            if (!asset)
            {
                foreach (GameObject go in built)
                {
                    go.is_asset = false;
                    Engine.Register(go);
                }
            }
            return roots;
        }

        private static GameObject CreateObject(string path, ObjectNode node, GameObject parent, List<GameObject> built, List<KeyValuePair<Component, ComponentNode>> components)
        {
            GameObject go = new GameObject(node.name, true);
            built.Add(go);
            if (node.tag != null)
            {
                go.tag = node.tag;
            }
            go.layer = node.layer;
            go.SetActiveQuietly(node.active);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            foreach (ComponentNode cn in node.components)
            {
                Type type = FindComponentType(cn.type_name);
                if (type == null)
                {
                    Debug.LogError(path + ":" + cn.line + ": unknown component type " + cn.type_name);
                    continue;
                }
                Component c = Engine.AddComponent(go, type, false);
                if (c != null)
                {
                    components.Add(new KeyValuePair<Component, ComponentNode>(c, cn));
                }
            }
            foreach (ObjectNode child in node.children)
            {
                CreateObject(path, child, go, built, components);
            }
            return go;
        }

        private static void SetMember(string path, int line, Component c, string member, string text, List<GameObject> roots)
        {
            try
            {
                for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                {
                    FieldInfo field = t.GetField(member, AnyInstance);
                    if (field != null && !field.IsStatic)
                    {
                        field.SetValue(c, Convert(text, field.FieldType, roots));
                        return;
                    }
                    PropertyInfo property = t.GetProperty(member, AnyInstance);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(c, Convert(text, property.PropertyType, roots));
                        return;
                    }
                }
                Debug.LogError(path + ":" + line + ": " + c.GetType().Name + " has no field " + member);
            }
            catch (Exception e)
            {
                Debug.LogError(path + ":" + line + ": " + member + "=" + text + ": " + e.Message);
            }
        }

        private static object Convert(string text, Type type, List<GameObject> roots)
        {
            if (text.StartsWith("[") && text.EndsWith("]"))
            {
                string inner = text.Substring(1, text.Length - 2);
                int length;
                if (int.TryParse(inner, NumberStyles.Integer, CultureInfo.InvariantCulture, out length))
                {
                    return NewCollection(type, length);
                }
                List<string> items = SplitItems(inner);
                IList list = (IList)NewCollection(type, items.Count);
                Type element = type.IsArray ? type.GetElementType() : ListElementType(type);
                for (int i = 0; i < items.Count; i++)
                {
                    list[i] = Convert(items[i], element, roots);
                }
                return list;
            }
            if (text == "none")
            {
                return null;
            }
            if (text.StartsWith("@"))
            {
                GameObject prefab = Resources.Load<GameObject>(text.Substring(1));
                if (prefab == null)
                {
                    throw new ArgumentException("no prefab " + text);
                }
                return ObjectAs(prefab, type);
            }
            if (text.StartsWith("~"))
            {
                string[] parts = text.Substring(1).Split(new char[] { '/' }, 2);
                foreach (GameObject root in roots)
                {
                    if (root.name == parts[0])
                    {
                        Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                        if (found != null)
                        {
                            return ObjectAs(found.gameObject, type);
                        }
                    }
                }
                throw new ArgumentException("no object " + text);
            }
            if (text.StartsWith("(") && text.EndsWith(")"))
            {
                string[] parts = text.Substring(1, text.Length - 2).Split(',');
                float[] v = new float[4];
                for (int i = 0; i < parts.Length && i < 4; i++)
                {
                    v[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
                }
                if (type == typeof(Vector2))
                {
                    return new Vector2(v[0], v[1]);
                }
                if (type == typeof(Vector3))
                {
                    return new Vector3(v[0], v[1], v[2]);
                }
                if (type == typeof(Vector4))
                {
                    return new Vector4(v[0], v[1], v[2], v[3]);
                }
                if (type == typeof(Color))
                {
                    return new Color(v[0], v[1], v[2], parts.Length > 3 ? v[3] : 1f);
                }
                throw new ArgumentException("a vector for a " + type.Name);
            }
            string plain = Unquote(text);
            if (type == typeof(string) || type == typeof(object))
            {
                return plain;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, plain, true);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(plain);
            }
            return System.Convert.ChangeType(plain, type, CultureInfo.InvariantCulture);
        }

        private static object ObjectAs(GameObject go, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component c = go.GetComponent(type);
                if (c == null)
                {
                    throw new ArgumentException(go.name + " has no " + type.Name);
                }
                return c;
            }
            throw new ArgumentException("an object for a " + type.Name);
        }

        private static Type ListElementType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        // Unity serializes one-dimensional arrays and Lists, but not those of arrays or Lists.
        private static bool IsSerializableCollection(Type type)
        {
            if (type.IsArray && type.GetArrayRank() != 1)
            {
                return false;
            }
            Type element = type.IsArray ? type.GetElementType() : ListElementType(type);
            return element == null || !(element.IsArray || ListElementType(element) != null);
        }

        private static object NewCollection(Type type, int length)
        {
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), length);
            }
            Type element = ListElementType(type);
            if (element == null)
            {
                throw new ArgumentException("a length for a " + type.Name);
            }
            IList list = (IList)Activator.CreateInstance(type);
            for (int i = 0; i < length; i++)
            {
                list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
            }
            return list;
        }

        // Fill of unset serialized fields

        private static bool IsStubType(Type type)
        {
            return type.Assembly == typeof(SceneLoader).Assembly;
        }

        private static bool IsBaseType(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour);
        }

        // Unity's serialized fields of a game type: public or [SerializeField], not static, readonly or [NonSerialized].
        private static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && !IsBaseType(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(AnyInstance))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        private static void FillFields(object target, GameObject owner, int depth, List<GameObject> built, List<string> kept_empty = null)
        {
            if (IsStubType(target.GetType()))
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (kept_empty != null && kept_empty.Contains(field.Name))
                {
                    continue;
                }
                object value = field.GetValue(target);
                object filled = FillValue(value, field.FieldType, field.Name, owner, depth, built);
                if (!ReferenceEquals(filled, value))
                {
                    field.SetValue(target, filled);
                }
            }
        }

        private static object FillValue(object value, Type type, string name, GameObject owner, int depth, List<GameObject> built)
        {
            if (type == typeof(string))
            {
                return value ?? "";
            }
            if (!IsSerializableCollection(type))
            {
                return value;
            }
            if (type.IsArray || ListElementType(type) != null)
            {
                // An unset array or List field gets ten elements here (value-type defaults or
                // nulls, each then filled in turn), whereas Unity's deserialization leaves such a
                // field as an empty collection.
                IList list = (IList)(value ?? NewCollection(type, DefaultArrayLength));
                Type element = type.IsArray ? type.GetElementType() : ListElementType(type);
                for (int i = 0; i < list.Count; i++)
                {
                    object item = list[i];
                    object filled = FillValue(item, element, name + "[" + i + "]", owner, depth, built);
                    if (!ReferenceEquals(filled, item))
                    {
                        list[i] = filled;
                    }
                }
                return list;
            }
            if (value != null || type.IsValueType || typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract)
            {
                return value;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || depth >= FillDepth || IsBaseType(type))
                {
                    return value;
                }
                // A null GameObject or component field gets a new child object named after the
                // field here, whereas Unity leaves an unassigned reference field null (shown as
                // None).
                GameObject child = new GameObject(name, true);
                built.Add(child);
                child.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                Component c = Engine.AddComponent(child, type, false);
                if (c != null)
                {
                    FillFields(c, child, depth + 1, built);
                }
                return c;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Art fields such as Sprite or Material get a blank placeholder here, while in
                // Unity an unassigned asset reference stays null.
                return Resources.Placeholder(type, name);
            }
            if (depth >= FillDepth || !IsPlainClass(type))
            {
                return value;
            }
            object instance = Activator.CreateInstance(type, true);
            FillFields(instance, owner, depth + 1, built);
            return instance;
        }

        // A [Serializable] class of the game (or a stand-in's class) that Unity builds with its parameterless constructor.
        private static bool IsPlainClass(Type type)
        {
            return !(type.Namespace != null && type.Namespace.StartsWith("System"))
                && (type.IsDefined(typeof(SerializableAttribute), false) || IsStubType(type))
                && type.GetConstructor(AnyInstance & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null;
        }

        // Instantiate of a live object or a part of a prefab: a new tree of the same objects and components, each copying the
        // original's serialized values; references into the copied tree point at the copies.
        internal static GameObject CloneTree(GameObject source)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> built = new List<GameObject>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObject(source, null, map, built, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }
            foreach (GameObject go in built)
            {
                go.is_asset = false;
                Engine.Register(go);
            }
            return clone;
        }

        private static GameObject CloneObject(GameObject source, GameObject parent, Dictionary<Object, Object> map, List<GameObject> built, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(source.name, true);
            built.Add(go);
            map[source] = go;
            map[source.transform] = go.transform;
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActiveQuietly(source.activeSelf);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            RectTransform from = (RectTransform)source.transform;
            RectTransform to = (RectTransform)go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.anchorMin = from.anchorMin;
            to.anchorMax = from.anchorMax;
            to.pivot = from.pivot;
            to.sizeDelta = from.sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = Engine.AddComponent(go, c.GetType(), false);
                if (copy != null)
                {
                    map[c] = copy;
                    pairs.Add(new KeyValuePair<Component, Component>(c, copy));
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneObject(child.gameObject, go, map, built, pairs);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            if (from is Behaviour)
            {
                ((Behaviour)to).enabled = ((Behaviour)from).enabled;
            }
            Type type = from.GetType();
            List<FieldInfo> fields;
            if (IsStubType(type))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && !IsBaseType(t); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(AnyInstance))
                    {
                        if (!field.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            fields.Add(field);
                        }
                    }
                }
            }
            else
            {
                fields = SerializedFields(type);
            }
            foreach (FieldInfo field in fields)
            {
                object value = CopyValue(field.GetValue(from), map, depth);
                if (!ReferenceEquals(value, Skip))
                {
                    field.SetValue(to, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string)
            {
                return value;
            }
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (value is Delegate || depth >= 7 || !IsSerializableCollection(type))
            {
                return Skip;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = CopyValue(array.GetValue(i), map, depth + 1);
                    if (!ReferenceEquals(item, Skip))
                    {
                        copy.SetValue(item, i);
                    }
                }
                return copy;
            }
            if (ListElementType(type) != null)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object copied = CopyValue(item, map, depth + 1);
                    if (!ReferenceEquals(copied, Skip))
                    {
                        copy.Add(copied);
                    }
                }
                return copy;
            }
            if (!IsPlainClass(type))
            {
                return Skip;
            }
            object instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        // The clone's component that stands where the original's component stood.
        internal static Component MatchComponent(GameObject source, GameObject clone, Component original)
        {
            List<int> path = new List<int>();
            for (Transform t = original.transform; t != source.transform && t != null; t = t.parent)
            {
                path.Insert(0, t.parent == null ? 0 : t.parent.children.IndexOf(t));
            }
            Transform target = clone.transform;
            foreach (int index in path)
            {
                if (index < 0 || index >= target.children.Count)
                {
                    return clone.GetComponent(original.GetType());
                }
                target = target.children[index];
            }
            int position = original.gameObject.components.IndexOf(original);
            List<Component> components = target.gameObject.components;
            if (position >= 0 && position < components.Count && components[position].GetType() == original.GetType())
            {
                return components[position];
            }
            return target.gameObject.GetComponent(original.GetType());
        }
    }
}
