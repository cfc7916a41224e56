// The host: plays Unity's part. It makes the GameplayMgr object that the game scene holds, runs
// frames, and reads commands from standard input, printing the screen after each one:
//   click NAME [N]   the N-th active button of that object name, top panel first
//   type NAME TEXT   fills an input field
//   back             the device's back key
//   wait SECONDS     lets frames run
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Qarth;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;

// Seconds of game time each simulated frame advances; wait counts in these steps, and one more
// frame follows every command.
const float FrameTime = 0.05f;

// GameplayMgr's Start loads the saved data, registers the panels and opens the entry popup, so one
// frame is run before the first screen is printed.
new GameObject("GameplayMgr").AddComponent<GameplayMgr>();
Application.RunFrame(FrameTime);
PrintScreen();

string line;
while ((line = Console.ReadLine()) != null)
{
    // At most three parts, so typed text keeps its inner spaces: "type Name two words" gives type,
    // Name and "two words".
    string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    // Echoes the command when input is piped, so a transcript shows which command produced each
    // screen.
    if (Console.IsInputRedirected)
    {
        Console.WriteLine("> " + line.Trim());
    }
    switch (words[0])
    {
        // A command given without a name falls through to the default case and prints the usage
        // line.
        case "click" when words.Length > 1:
            // A non-numeric N makes int.Parse throw, which ends the run.
            Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
            break;
        case "type" when words.Length > 1:
            InputField input = Find<InputField>(words[1]).FirstOrDefault();
            if (input == null) Console.WriteLine("no input field " + words[1]); else input.text = words.Length > 2 ? words[2] : "";
            break;
        case "back":
            TMonoSingleton<UIMgr>.S.OnBackKeyDown();
            break;
        case "wait" when words.Length > 1:
            // The bound is parsed again on each pass; "wait 1" runs about twenty frames, give or
            // take one from float rounding.
            for (float time = 0; time < float.Parse(words[1]); time += FrameTime)
            {
                Application.RunFrame(FrameTime);
            }
            break;
        default:
            Console.WriteLine("commands: click NAME [N] | type NAME TEXT | back | wait SECONDS");
            break;
    }
    Application.RunFrame(FrameTime);
    PrintScreen();
}
Application.Quit();

// UIMgr moves each panel it opens to the last sibling, so these active panels come bottom to top.
static Transform[] Panels()
{
    Transform root = TMonoSingleton<UIMgr>.S.transform;
    return Enumerable.Range(0, root.childCount).Select(root.GetChild).Where(p => p.gameObject.activeSelf).ToArray();
}

static Transform[] Children(Transform parent)
{
    return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(c => c.gameObject.activeSelf).ToArray();
}

static T[] Find<T>(string name) where T : Component
{
    // Reversed so matches on the top panel come first. N in click counts across panels in that
    // order, and GetComponentsInChildren leaves out inactive objects.
    return Panels().Reverse().SelectMany(p => p.GetComponentsInChildren<T>()).Where(c => c.gameObject.name == name).ToArray();
}

static void Click(string name, int n)
{
    // An N of 0 or less acts as 1, since Skip ignores counts below one.
    Button button = Find<Button>(name).Skip(n - 1).FirstOrDefault();
    if (button == null)
    {
        Console.WriteLine("no active button " + name);
    }
    else if (!button.interactable || !button.enabled)
    {
        Console.WriteLine(name + " is off");
    }
    else
    {
        // Runs the button's listeners directly, as a click would, without any pointer events.
        button.onClick.Invoke();
    }
}

static void PrintScreen()
{
    Console.WriteLine();
    foreach (Transform panel in Panels())
    {
        Console.WriteLine("== " + panel.gameObject.name);
        PrintChildren(panel, "  ");
    }
    Console.WriteLine();
}

// A row whose parts have no parts of their own is printed on one line.
static void PrintChildren(Transform parent, string indent)
{
    foreach (Transform child in Children(parent))
    {
        Transform[] parts = Children(child);
        // A row whose parts are all leaves prints on one line. For example, a Row holding Icon and
        // Label prints as "Row: Icon <sprite> | Label "text"" instead of three lines.
        if (parts.Length > 0 && parts.All(p => Children(p).Length == 0))
        {
            Console.WriteLine(indent + child.gameObject.name + Describe(child.gameObject) + ": "
                              + string.Join(" | ", parts.Select(p => p.gameObject.name + Describe(p.gameObject))));
            continue;
        }
        Console.WriteLine(indent + child.gameObject.name + Describe(child.gameObject));
        PrintChildren(child, indent + "  ");
    }
}

static string Describe(GameObject obj)
{
    string text = "";
    if (obj.GetComponent<Text>() is Text label)
    {
        // Rich-text tags are stripped, so "<b>5</b>" prints as "5".
        text += " \"" + Regex.Replace(label.text, "<[^>]*>", "") + "\"";
    }
    if (obj.GetComponent<Button>() is Button button)
    {
        // Same test as Click, so a button shown [off] is one that Click refuses.
        text += button.interactable && button.enabled ? " [on]" : " [off]";
    }
    if (obj.GetComponent<InputField>() is InputField input)
    {
        text += " [" + input.text + "]";
    }
    if (obj.GetComponent<Slider>() is Slider slider)
    {
        text += " " + slider.value.ToString("0.00");
    }
    if (obj.GetComponent<Image>() is Image image && image.sprite != null)
    {
        text += " <" + image.sprite.name + ">";
    }
    return text;
}
