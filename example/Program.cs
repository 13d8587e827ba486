// Stand-in for Unity's player: loads scene 0, then runs one frame per line of standard input.
// A line's words are the keys held in that frame (KeyCode names); click:NAME clicks the button NAME of a visible document.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Host.Release((KeyCode[])Enum.GetValues(typeof(KeyCode)));
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (word.StartsWith("click:")) Click(word.Substring(6));
                else if (Enum.TryParse(word, true, out KeyCode key)) Host.Hold(key);
                else Console.WriteLine("unknown key " + word);
            }
            Host.Frame();
            if (SceneManager.GetActiveScene().buildIndex == 1)
                Console.WriteLine("cat at " + Scenes.Level.body.position + " moving " + Scenes.Level.body.velocity);
        }
    }

    static void Click(string name)
    {
        Button button = new[] { Scenes.Menu.main, Scenes.Menu.play, Scenes.Menu.settings }
            .Where(d => d.rootVisualElement.visible).Select(d => d.rootVisualElement.Q(name) as Button).FirstOrDefault(b => b != null);
        if (button == null) Console.WriteLine("no visible button " + name);
        else Host.Click(button);
    }
}
