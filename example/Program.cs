// The player program: does the host's part for the game's scripts (start, player loop, input) and reads typed commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    // Frames the game runs between two commands.
    private const int Frames_Between_Commands = 3;
    // What a player types, ticks or drags.
    private static readonly string[] Control_Values = { "InputField.text", "Toggle.isOn", "Slider.value" };

    /// <summary>
    /// Sets up the process before the engine starts. It then reads commands from standard input
    /// until input ends, "quit" is typed or the engine asks to quit. Each command is followed by a
    /// fixed number of frames.
    /// </summary>
    public static void Main()
    {
        Server.GameServer server = null;
        // A server is started only when GAME_SERVER_URL is unset. Its URL is then published
        // through that variable, and keeping the reference lets Main stop only a server it
        // started.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
        {
            server = Server.GameServer.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        }
        // The invariant culture is set for new threads and this one, so number text parses and
        // formats the same on every machine. Both "wait 0.5" and the string.Format requests depend
        // on this.
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        // This is recorded before the variable is set, because afterwards it is never empty.
        bool seeded_device = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_PATH"));
        if (seeded_device)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.GetFullPath("data"));
        }
        // CreateDirectory does nothing if the folder already exists, so a reused folder is fine.
        Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_DATA_PATH"));
        // The default data folder is the seeded player's device: it holds that player's user id, as an existing install does.
        if (seeded_device && server != null && PlayerPrefs.GetString("CHECK_USER_ID", "") == "")
        {
            // The id is written only when none is stored, so a second run on the same folder keeps
            // the first one.
            PlayerPrefs.SetString("CHECK_USER_ID", server.World.Player.UserId);
        }

        // The engine is started before any command is read, so every command acts on a running
        // game.
        Engine.Start("CompanyLogo");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Lines are trimmed first, so "  # note" is skipped too. Skipped lines step no frames.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            if (line == "quit")
            {
                break;
            }
            try
            {
                RunCommand(line);
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps the called method's exception in
                // TargetInvocationException; printing the inner one shows the game's own error. A
                // failing command never ends the loop.
                Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
            // Frames are stepped after every command, failed or unknown ones included, so what a
            // command set off can play out before the next one runs.
            for (int i = 0; i < Frames_Between_Commands; i++)
            {
                Engine.Step();
            }
            // This is checked only after the frames, so a quit caused by a command still gets them
            // stepped.
            if (Engine.QuitRequested)
            {
                break;
            }
        }

        if (server != null)
        {
            server.Stop();
        }
    }

    private static void RunCommand(string line)
    {
        // Only the first space separates the command word from the rest, which is trimmed next. A
        // bare word leaves arg empty.
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        // The line is trimmed and non-empty, so parts[0] always exists.
        switch (parts[0])
        {
            case "tap":
                Tap(arg);
                break;
            case "set":
                Set(arg);
                break;
            case "wait":
                // For example, "wait 1.5" passes 1.5; a bad number throws and is reported by Main.
                Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "show":
                Show(arg);
                break;
            case "key":
                // This Enum.Parse is case-sensitive: "key Escape" works, while "key escape"
                // throws.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                break;
            case "touch":
                // touch <object path>: a finger taps that object in the 3D view (e.g. PortManager/ContractObjects/0/Item)
                GameObject touched = GameObject.Find(arg);
                // A found object with no Collider counts as nothing to touch, since the tap goes
                // through its Collider.
                if (touched == null || touched.GetComponent<Collider>() == null)
                {
                    Console.WriteLine("nothing to touch at " + arg);
                    break;
                }
                Input.TapObject(touched.GetComponent<Collider>());
                break;
            case "pause":
                // Pause sends the focus loss first, and resume lifts the pause before focus
                // returns, in the reverse order.
                Engine.SendApplicationFocus(false);
                Engine.SendApplicationPause(true);
                break;
            case "resume":
                Engine.SendApplicationPause(false);
                Engine.SendApplicationFocus(true);
                break;
            default:
                Console.WriteLine("unknown command: " + parts[0]);
                break;
        }
    }

    // tap <Type>.<Method> [args] (a public method the game's class declares), or tap <Type>.<buttonField>
    private static void Tap(string arg)
    {
        // Words after the first become arguments. A bare "tap" leaves words empty, so words[0]
        // throws and Main reports it.
        string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string[] names = words[0].Split('.');
        // Newest prints its own message when nothing matches, so returning here is enough.
        Component target = Newest(names[0]);
        if (target == null)
        {
            return;
        }
        string[] args = words.Skip(1).ToArray();
        // Candidates are public instance methods of that name, declared in the "Game" assembly,
        // that are not accessors and that take at least the given number of arguments with the
        // rest optional; the fewest parameters wins. For example, "tap CastOffVC.updateView 3"
        // calls updateView(3).
        MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == names[1] && !m.IsSpecialName && m.DeclaringType.Assembly.GetName().Name == "Game"
                && m.GetParameters().Length >= args.Length
                && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length)
            .FirstOrDefault();
        if (method == null)
        {
            // A Button field: press it, as the player would.
            UnityEngine.UI.Button button = GetMember(target, names[1]) as UnityEngine.UI.Button;
            // A hidden, disabled or non-interactable button is refused, because the player could
            // not press it. Anything that is not a Button falls through to the message.
            if (button != null && !IsUsable(button))
            {
                Console.WriteLine("button is off: " + words[0]);
                return;
            }
            if (button != null)
            {
                button.onClick.Invoke();
                return;
            }
            Console.WriteLine("no public method of the game's class or button: " + words[0]);
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // For example, with M(int a, int b = 2), "tap X.M 1" passes [1, 2].
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        }
        method.Invoke(target, values);
    }

    // set <Type>.<controlField>.<member> <value>: the value of a UI control that a window holds in a public field
    // (or set <Type>.<textField>.text <value>: the text of the InputField whose textComponent that Text is)
    private static void Set(string arg)
    {
        // Only the first space splits the path from the value, so the value may hold spaces: "set
        // AllianceNoticeVC.inputNotice.text hello all" sets "hello all".
        string[] words = arg.Split(' ', 2);
        string[] names = words[0].Split('.');
        string value = words.Length > 1 ? words[1] : string.Empty;
        Component target = Newest(names[0]);
        if (target == null)
        {
            return;
        }
        // Only a three-part path looks the field up; otherwise control stays null and is rejected
        // before names[2] is read.
        FieldInfo field = names.Length == 3 ? target.GetType().GetField(names[1], BindingFlags.Public | BindingFlags.Instance) : null;
        UnityEngine.UI.Selectable control = field != null ? field.GetValue(target) as UnityEngine.UI.Selectable : null;
        // A Text that shows an InputField's text: typing goes into that InputField.
        UnityEngine.UI.Text shown = field != null ? field.GetValue(target) as UnityEngine.UI.Text : null;
        if (shown != null)
        {
            // The InputField is searched across all engine objects, so it need not sit with the
            // Text. If none shows that Text, control becomes null.
            control = Engine.Objects.SelectMany(o => o.GetComponents<UnityEngine.UI.InputField>()).FirstOrDefault(f => f.textComponent == shown);
        }
        // The exact type name is joined to the member: "Toggle.isOn" passes, but "Button.text" or
        // a Toggle subclass does not.
        if (control == null || !Control_Values.Contains(control.GetType().Name + "." + names[2]))
        {
            Console.WriteLine("not the value of a UI control in a public field (InputField.text, Toggle.isOn, Slider.value): " + words[0]);
            return;
        }
        if (!IsUsable(control))
        {
            Console.WriteLine("control is off: " + words[0]);
            return;
        }
        PropertyInfo property = control.GetType().GetProperty(names[2]);
        // For example, "true" for isOn or "0.25" for value, read with the invariant culture.
        property.SetValue(control, Convert(value, property.PropertyType));
    }

    // A control the player can reach: shown, enabled and interactable.
    private static bool IsUsable(UnityEngine.UI.Selectable control)
    {
        return control.gameObject.activeInHierarchy && control.enabled && control.interactable;
    }

    // show [<Type>]
    private static void Show(string arg)
    {
        // With a type, only its newest active instance is printed; without one, every active
        // object holding a Game component, in Engine.Objects order.
        if (arg.Length > 0)
        {
            Component target = Newest(arg);
            if (target != null)
            {
                PrintView(target.gameObject);
            }
            return;
        }
        foreach (GameObject obj in Engine.Objects)
        {
            if (obj.activeInHierarchy && obj.GetComponents<MonoBehaviour>().Any(IsGameComponent))
            {
                PrintView(obj);
            }
        }
    }

    private static void PrintView(GameObject obj)
    {
        string types = string.Join(", ", obj.GetComponents<MonoBehaviour>().Where(IsGameComponent).Select(c => c.GetType().Name));
        Console.WriteLine(obj.name + " (" + types + ")");
        // GetComponentsInChildren skips inactive children by default; empty or disabled Texts are
        // dropped too.
        foreach (UnityEngine.UI.Text text in obj.GetComponentsInChildren<UnityEngine.UI.Text>())
        {
            if (text.enabled && !string.IsNullOrEmpty(text.text))
            {
                Console.WriteLine("  " + text.gameObject.name + ": " + text.text);
            }
        }
    }

    private static bool IsGameComponent(MonoBehaviour c)
    {
        return c != null && c.GetType().Assembly.GetName().Name == "Game";
    }

    // The newest active component of that type: the last active object, in creation order, having it.
    private static Component Newest(string type_name)
    {
        // found keeps being replaced, so the last match in Engine.Objects order wins. Matching
        // uses the simple type name over any component, and inactive objects are skipped.
        Component found = null;
        foreach (GameObject obj in Engine.Objects)
        {
            if (!obj.activeInHierarchy)
            {
                continue;
            }
            foreach (Component c in obj.GetComponents<Component>())
            {
                if (c != null && c.GetType().Name == type_name)
                {
                    found = c;
                }
            }
        }
        if (found == null)
        {
            Console.WriteLine("nothing open: " + type_name);
        }
        return found;
    }

    private static object GetMember(object target, string name)
    {
        Type type = target.GetType();
        // Fields are looked up public or non-public, properties public only. If neither exists,
        // the result is null and Tap reports it.
        FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (field != null)
        {
            return field.GetValue(target);
        }
        PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        return property != null ? property.GetValue(target) : null;
    }

    private static object Convert(string text, Type type)
    {
        // Enums parse by name ignoring case. Anything else goes through ChangeType with the
        // invariant culture, so "2.5" becomes float 2.5 and "abc" for an int throws.
        if (type == typeof(string))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text, true);
        }
        return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }
}
