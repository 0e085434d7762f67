// The host program: does Unity's part (folders, scenes, the start object, the frame loop) and takes a user's actions from
// standard input, one a line: "Type.Method [n] [argument]", "key Escape", "wait S", "quit".
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Set before any scene loads, so every save lands in PlayerData beside the program.
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PlayerData");
        Scenes.Register();
        new GameObject("GameLauncher", typeof(GameLauncher));
        // The first screen prints after a tenth of a second of game time, the second after three
        // more.
        Engine.Run(0.1f);
        PrintScreen();
        Engine.Run(3);
        PrintScreen();
        string line;
        // Ends on "quit" or when standard input closes; blank lines are skipped.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0)
                continue;
            try
            {
                // At most three words, so the argument keeps its inner spaces.
                Act(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown inside the called method, so the inner
                // exception holds the real message.
                Console.WriteLine("Cannot do that: " + (e.InnerException ?? e).Message);
            }
            PrintScreen();
        }
        Engine.Quit();
    }

    private static void Act(string[] words)
    {
        if (words[0] == "wait")
        {
            Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
            return;
        }
        if (words[0] == "key")
        {
            Input.Press(Enum.Parse<KeyCode>(words[1]));
            // Each action gets half a second of game time, so its effect is on screen when
            // printed.
            Engine.Run(0.5f);
            return;
        }
        Call(words);
        Engine.Run(0.5f);
    }

    /// <summary>What a button wired to the method does: calls it on the n-th object of the type, active ones first.</summary>
    private static void Call(string[] words)
    {
        string[] name = words[0].Split('.');
        // Takes the first Component type with that short name; namespaces are ignored.
        Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
            .First(t => t.Name == name[0] && typeof(Component).IsAssignableFrom(t));
        int n = 0;
        string argument = null;
        // A second word that is not a number starts the argument: "X.M 2 a b" gives n 2 and "a b",
        // "X.M a b" gives n 0 and "a b".
        if (words.Length > 1 && !int.TryParse(words[1], out n))
            argument = string.Join(" ", words.Skip(1));
        else if (words.Length > 2)
            argument = words[2];
        // Throws when fewer than n+1 objects of the type exist, even for a static method.
        var target = UnityEngine.Object.FindObjectsOfType<Component>(true).Where(type.IsInstanceOfType)
            .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ElementAt(n);
        // Overloads whose parameter count fits whether an argument was given are tried first.
        var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
            .Where(m => m.Name == name[1] && m.GetParameters().Length <= 1)
            .OrderBy(m => (m.GetParameters().Length == 1) == (argument != null) ? 0 : 1);
        foreach (MethodInfo method in methods)
        {
            object[] values;
            try
            {
                // With no argument, a one-parameter method gets its type's default: 0 for numbers,
                // null for references.
                values = method.GetParameters().Select(p => argument == null ? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
                    : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, argument)
                    : Convert.ChangeType(argument, p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is ArgumentException)
            {
                continue; // the argument does not convert to this overload's parameter
            }
            method.Invoke(method.IsStatic ? null : target, values);
            return;
        }
        throw new MissingMethodException(type.Name, name[1]);
    }

    private static void PrintScreen()
    {
        Console.WriteLine("--- screen ---");
        foreach (var text in Engine.VisibleTexts())
            Console.WriteLine(text);
    }
}
