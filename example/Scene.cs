// The scene stand-in: builds a scene from a text file as Unity would load it (objects inactive while their
// serialized fields are set, then the roots activated in order so that Awake/OnEnable/Start come after).
// One line per GameObject (a name with spaces in quotes), children indented below it:
//   name [Component ...] [-] [*N] [&template] [member=value ...] [>Owner.field[key]] [@Owner.Method [arg]]
// -  inactive;  *N  N copies;  &t  the components, values and children of the template line "$t" (not built itself);
// member=value  a field or property of the line's first component that has it (then Transform, GameObject):
//   numbers, bool (1/0), enums by name, strings, vectors and colors "x,y,z", a Sprite or Material (blank, named value),
//   arrays "a,b,c"; a.b=value sets member b of member a, a[i].b=value that of element i of array a (grown to fit);
//   a UnityEvent member takes Method or Method:arg, a public method of the line's component (each token adds a call);
// >Owner.field  puts this object (or its component of the field's type) in that field of the nearest Owner
//   component above (or on) this object, else the first in the scene: arrays and lists get it appended,
//   dictionaries at [key];
// @Owner.Method [arg]  wires this Button's onClick (or a Slider's/Toggle's onValueChanged) to that method.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// One parsed line of the scene file. Indent is its count of leading whitespace characters.
    /// </summary>
    class Node
    {
        public string Name;
        public int Indent;
        public List<string> Tokens = new List<string>();
        public List<Node> Children = new List<Node>();
    }

    /// <summary>
    /// The roots in file order. Build clears and refills this same list and returns it.
    /// </summary>
    public static readonly List<GameObject> Roots = new List<GameObject>();
    /// <summary>
    /// Every object built, in creation order, used as the last resort when looking up an Owner.
    /// </summary>
    static readonly List<GameObject> s_Built = new List<GameObject>();
    /// <summary>
    /// Bindings and wirings wait until every object exists, so "&gt;" and "@" can name objects on
    /// later lines.
    /// </summary>
    static readonly List<Action> s_Links = new List<Action>();
    /// <summary>
    /// The active state each root should end with, applied only after all links have run.
    /// </summary>
    static readonly List<KeyValuePair<GameObject, bool>> s_RootActive = new List<KeyValuePair<GameObject, bool>>();
    static Dictionary<string, Node> s_Templates;
    static Dictionary<string, Type> s_Types;

    /// <summary>
    /// Non-public members are included so private [SerializeField] fields can be set.
    /// </summary>
    const BindingFlags F_All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static Type FindType(string name)
    {
        // The table is filled once, on the first call. Assemblies loaded after that are not seen.
        if (s_Types == null)
        {
            s_Types = new Dictionary<string, Type>();
            // The game's assembly comes before UnityEngine, and components come before other
            // types. TryAdd keeps the first type of a name, so on a clash the earlier one wins.
            foreach (Assembly asm in new[] { typeof(GameMgr).Assembly, typeof(GameObject).Assembly })
                foreach (Type t in asm.GetTypes().Where(t => t.IsPublic && !t.IsGenericTypeDefinition).OrderBy(t => typeof(Component).IsAssignableFrom(t) ? 0 : 1))
                    s_Types.TryAdd(t.Name, t);
            // Public components of any other loaded assembly, such as UI or TMPro, are added under
            // names not yet taken.
            foreach (Type t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).Where(t => t.IsPublic && typeof(Component).IsAssignableFrom(t)))
                s_Types.TryAdd(t.Name, t);
        }
        return s_Types.TryGetValue(name, out Type type) ? type : null;
    }

    public static List<GameObject> Build(string file)
    {
        Roots.Clear();
        s_Built.Clear();
        s_Links.Clear();
        s_Templates = new Dictionary<string, Node>();
        // The sentinel's indent of -1 lets every real line, with indent 0 or more, nest under it.
        Node top = new Node { Indent = -1 };
        Stack<Node> stack = new Stack<Node>();
        stack.Push(top);
        foreach (string raw in File.ReadAllLines(file))
        {
            string line = raw.TrimEnd();
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            // The stack is popped to the nearest line with a smaller indent, which becomes the
            // parent. With indents 0, 2, 4, 2, lines two and four are children of line one, and
            // line three is a child of line two.
            Node node = new Node { Indent = line.Length - line.TrimStart().Length };
            List<string> tokens = Split(line.Trim());
            node.Name = tokens[0];
            node.Tokens = tokens.Skip(1).ToList();
            while (stack.Peek().Indent >= node.Indent) stack.Pop();
            // A "$" template is kept out of the tree but still pushed, so its indented lines
            // become its own children.
            if (node.Name.StartsWith("$")) s_Templates[node.Name.Substring(1)] = node;
            else stack.Peek().Children.Add(node);
            stack.Push(node);
        }
        s_RootActive.Clear();
        // The order matters. All objects are made first, then links resolved, then roots
        // activated, so fields are filled before Awake/OnEnable/Start run.
        foreach (Node n in top.Children) Make(n, null);
        foreach (Action link in s_Links) link();
        foreach (KeyValuePair<GameObject, bool> root in s_RootActive) root.Key.SetActive(root.Value);
        return Roots;
    }

    static List<string> Split(string line)
    {
        List<string> tokens = new List<string>();
        for (int i = 0; i < line.Length;)
        {
            if (line[i] == ' ') { i++; continue; }
            int end;
            // A quoted token loses its quotes and has no escapes. The next quote ends it, so
            // "\"Main Camera\" Camera" gives ["Main Camera", "Camera"].
            if (line[i] == '"') { end = line.IndexOf('"', i + 1); tokens.Add(line.Substring(i + 1, end - i - 1)); i = end + 1; continue; }
            end = line.IndexOf(' ', i);
            if (end < 0) end = line.Length;
            tokens.Add(line.Substring(i, end - i));
            i = end;
        }
        return tokens;
    }

    // the tokens and children of a node with its templates expanded
    static void Expand(Node node, List<string> tokens, List<Node> children)
    {
        foreach (string tok in node.Tokens)
        {
            // A template's tokens take the place of its "&" token, recursively. Its children come
            // before the line's own. An unknown template name throws.
            if (tok.StartsWith("&")) Expand(s_Templates[tok.Substring(1)], tokens, children);
            else tokens.Add(tok);
        }
        children.AddRange(node.Children);
    }

    static void Make(Node node, GameObject parent)
    {
        List<string> tokens = new List<string>();
        List<Node> children = new List<Node>();
        Expand(node, tokens, children);
        int count = 1;
        string cnt = tokens.FirstOrDefault(t => t.StartsWith("*"));
        // Only the first "*" token counts.
        if (cnt != null) count = int.Parse(cnt.Substring(1));
        // Component types are the tokens starting with a capital and holding no '='. The token
        // after an "@" is its argument, not a type.
        List<Type> types = tokens.Where((t, i) => char.IsUpper(t[0]) && !t.Contains('=') && (i == 0 || !tokens[i - 1].StartsWith("@"))).Select(t => FindType(t) ?? throw new Exception("scene: no type " + t)).ToList();
        // A UI object, or any child of one, gets a RectTransform.
        bool rect = (parent != null && parent.transform is RectTransform)
            || types.Any(t => t == typeof(Canvas) || t.Namespace == "UnityEngine.UI" || t.Namespace == "TMPro" || t.IsSubclassOf(typeof(Selectable)) || t.IsSubclassOf(typeof(Graphic)));
        for (int k = 0; k < count; k++)
        {
            GameObject go = rect ? new GameObject(node.Name, typeof(RectTransform)) : new GameObject(node.Name);
            bool active = !tokens.Contains("-");
            if (parent == null)
            {
                // Components added to an inactive root do not wake until the root is activated at
                // the end of Build.
                go.SetActive(false);
                Roots.Add(go);
                s_RootActive.Add(new KeyValuePair<GameObject, bool>(go, active));
            }
            else
            {
                // worldPositionStays false keeps the child's local values.
                go.transform.SetParent(parent.transform, false);
                // A child marked "-" stays inactive itself. The others follow the root.
                if (!active) go.SetActive(false);
            }
            s_Built.Add(go);
            List<object> targets = new List<object>();
            foreach (Type t in types)
            {
                Component c = go.GetComponent(t);
                // A component already present is reused only if it is of exactly that type, for
                // example a RectTransform made with the object. Only newly added ones get
                // Defaults.
                if (c == null || c.GetType() != t) c = Defaults(go.AddComponent(t));
                targets.Add(c);
            }
            // as the editor sets it: a Selectable's target graphic is the Graphic beside it
            foreach (Selectable sel in go.GetComponents<Selectable>())
                if (sel.targetGraphic == null) sel.targetGraphic = go.GetComponent<Graphic>();
            // SetMember tries targets in this order: the line's components, then Transform, then
            // GameObject.
            targets.Add(go.transform);
            targets.Add(go);
            for (int i = 0; i < tokens.Count; i++)
            {
                string tok = tokens[i];
                int eq = tok.IndexOf('=');
                // Each closure captures its own copies of the token values and runs after the
                // whole scene is made.
                if (tok.StartsWith(">")) { string to = tok.Substring(1); s_Links.Add(() => Bind(go, to)); }
                else if (tok.StartsWith("@")) { string m = tok.Substring(1); string arg = i + 1 < tokens.Count ? tokens[i + 1] : null; s_Links.Add(() => Wire(go, m, arg)); }
                else if (eq > 0) SetMember(targets, tok.Substring(0, eq), tok.Substring(eq + 1));
            }
            // Children are made under every copy, so "*N" repeats the whole subtree.
            foreach (Node child in children) Make(child, go);
        }
    }

    // as the serializer leaves a new component: serialized arrays and lists empty, not null
    static Component Defaults(Component c)
    {
        // The walk stops at MonoBehaviour, or at null for components not derived from it.
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(F_All | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && f.GetValue(c) == null
                    && (f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType)))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        return c;
    }

    /// <summary>
    /// Each base type is searched separately, since DeclaredOnly lookups do not see a base class's
    /// private fields.
    /// </summary>
    public static FieldInfo FindField(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, F_All | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        return null;
    }

    // "a.b=v": member b of the struct or object in member a; "a[i].b=v": of element i of array a; owner: the line's component
    static void SetMember(List<object> targets, string name, string value, object owner = null)
    {
        // "a[2].b" splits into member "a", index 2 and rest "b". Only the first dot splits here;
        // the rest recurses.
        string[] path = name.Split('.', 2);
        int br = path[0].IndexOf('[');
        string member = br > 0 ? path[0].Substring(0, br) : path[0];
        foreach (object target in targets)
        {
            FieldInfo f = FindField(target.GetType(), member);
            PropertyInfo p = f == null ? target.GetType().GetProperty(member, F_All) : null;
            // A target lacking a writable member of that name is passed over for the next one.
            if (f == null && (p == null || !p.CanWrite)) continue;
            Type mt = f != null ? f.FieldType : p.PropertyType;
            // At the leaf the text is converted. For a nested path or a UnityEvent, the member's
            // current value is modified instead.
            object v = path.Length == 1 && mt != typeof(UnityEvent) ? Convert(value, mt) : f != null ? f.GetValue(target) : p.GetValue(target);
            if (br > 0)
            {
                int index = int.Parse(path[0].Substring(br + 1, path[0].Length - br - 2));
                // The array grows to index + 1, keeping its elements: length 1 set by "a[3].b"
                // becomes length 4.
                Array arr = (Array)v ?? Array.CreateInstance(mt.GetElementType(), 0);
                if (arr.Length <= index)
                {
                    Array grown = Array.CreateInstance(mt.GetElementType(), index + 1);
                    arr.CopyTo(grown, 0);
                    arr = grown;
                }
                // A missing class element is created. A struct element arrives boxed, is changed,
                // and is stored back below.
                object elem = arr.GetValue(index) ?? Activator.CreateInstance(mt.GetElementType());
                // The line's component is passed down, so a UnityEvent nested in a member calls
                // methods on that component.
                SetMember(new List<object> { elem }, path[1], value, owner ?? target);
                arr.SetValue(elem, index);
                v = arr;
            }
            else if (path.Length > 1) SetMember(new List<object> { v }, path[1], value, owner ?? target);
            else if (mt == typeof(UnityEvent)) v = Listen((UnityEvent)v ?? new UnityEvent(), owner ?? target, value);
            // The value is written back, which also carries changes made to a boxed struct such as
            // a Vector3 back into the field.
            if (f != null) f.SetValue(target, v);
            else p.SetValue(target, v);
            return;
        }
        // Reached only when no target has the member.
        throw new Exception("scene: no member " + name);
    }

    // a persistent call of the event: "Method" or "Method:arg" on the component
    static UnityEvent Listen(UnityEvent ev, object owner, string value)
    {
        string[] mv = value.Split(':', 2);
        // The method is matched by name and parameter count: 0 for "Method", 1 for "Method:arg".
        // The argument is converted once, here.
        MethodInfo m = owner.GetType().GetMethods().FirstOrDefault(x => x.Name == mv[0] && x.GetParameters().Length == mv.Length - 1)
            ?? throw new Exception("scene: no method " + value);
        object[] args = mv.Length == 1 ? new object[0] : new[] { Convert(mv[1], m.GetParameters()[0].ParameterType) };
        ev.AddListener(() => m.Invoke(owner, args));
        return ev;
    }

    public static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        // Only "1" or "true" in any case gives true. Any other text gives false.
        if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t.IsPrimitive) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        if (t == typeof(System.Numerics.BigInteger)) return System.Numerics.BigInteger.Parse(s);
        // A blank 1x1 sprite carrying the given name, so Show prints that name.
        if (t == typeof(Sprite)) { Sprite spr = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); spr.name = s; return spr; }
        if (t == typeof(Material)) return new Material(Shader.Find(s));
        if (t.IsArray)
        {
            string[] parts = s.Split(',');
            Array arr = Array.CreateInstance(t.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++) arr.SetValue(Convert(parts[i], t.GetElementType()), i);
            return arr;
        }
        // Missing components are padded with zeros: "1,2" read as a Vector3 gives (1, 2, 0).
        float[] v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).Concat(new float[4]).ToArray();
        if (t == typeof(Vector2)) return new Vector2(v[0], v[1]);
        if (t == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
        // Alpha is 1 unless four values are given: "1,0,0" gives (1, 0, 0, 1).
        if (t == typeof(Color)) return new Color(v[0], v[1], v[2], s.Count(c => c == ',') > 2 ? v[3] : 1f);
        throw new Exception("scene: cannot read " + t.Name);
    }

    // the nearest component of the type above or on the object, else the first in the scene
    static Component Owner(GameObject go, string type)
    {
        Type t = FindType(type) ?? throw new Exception("scene: no type " + type);
        // The search starts on the object itself, then its ancestors.
        for (Transform p = go.transform; p != null; p = p.parent)
            if (p.GetComponent(t) != null) return p.GetComponent(t);
        // Otherwise the first such component in creation order is used.
        return s_Built.Select(b => b.GetComponent(t)).FirstOrDefault(c => c != null) ?? throw new Exception("scene: no " + type);
    }

    static void Bind(GameObject go, string to)
    {
        string key = null;
        int br = to.IndexOf('[');
        // "Mgr.map[k]" gives key "k" and field "Mgr.map".
        if (br > 0) { key = to.Substring(br + 1, to.Length - br - 2); to = to.Substring(0, br); }
        int dot = to.LastIndexOf('.');
        Component owner = Owner(go, to.Substring(0, dot));
        FieldInfo f = FindField(owner.GetType(), to.Substring(dot + 1)) ?? throw new Exception("scene: no field " + to);
        Type ft = f.FieldType;
        // The element type is the array's element, the last generic argument (a list's item, a
        // dictionary's value), or else the field's own type.
        Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments().Last() : ft;
        // A GameObject field takes the object itself, otherwise its component of that type.
        object value = et == typeof(GameObject) ? go : (object)go.GetComponent(et) ?? throw new Exception("scene: " + go.name + " has no " + et.Name);
        object cur = f.GetValue(owner);
        // Arrays are rebuilt one slot longer, so entries end up in link order, which is file
        // order.
        if (ft.IsArray)
        {
            Array old = (Array)cur ?? Array.CreateInstance(et, 0);
            Array arr = Array.CreateInstance(et, old.Length + 1);
            old.CopyTo(arr, 0);
            arr.SetValue(value, old.Length);
            f.SetValue(owner, arr);
        }
        else if (cur is IDictionary || (key != null && cur == null))
        {
            // A dictionary is used when the field already holds one, or when a key is given and
            // the field is null.
            IDictionary dic = (IDictionary)cur ?? (IDictionary)Activator.CreateInstance(ft);
            dic[Convert(key, ft.GetGenericArguments()[0])] = value;
            f.SetValue(owner, dic);
        }
        else if (typeof(IList).IsAssignableFrom(ft))
        {
            // A list field is appended to. Any other field is overwritten, so the last binding
            // wins.
            IList list = (IList)cur ?? (IList)Activator.CreateInstance(ft);
            list.Add(value);
            f.SetValue(owner, list);
        }
        else f.SetValue(owner, value);
    }

    static void Wire(GameObject go, string to, string arg)
    {
        int dot = to.LastIndexOf('.');
        Component owner = Owner(go, to.Substring(0, dot));
        MethodInfo m = owner.GetType().GetMethod(to.Substring(dot + 1));
        object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
        // A method without parameters is bound directly. Otherwise the argument is converted once
        // and passed by reflection.
        UnityAction call = args.Length == 0 ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), owner, m) : () => m.Invoke(owner, args);
        // A Button takes priority. A Slider's or Toggle's new value is ignored by the call.
        if (go.GetComponent<Button>() != null) go.GetComponent<Button>().onClick.AddListener(call);
        else if (go.GetComponent<Slider>() != null) go.GetComponent<Slider>().onValueChanged.AddListener(v => call());
        else go.GetComponent<Toggle>().onValueChanged.AddListener(v => call());
    }
}
