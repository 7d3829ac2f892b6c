// The start: does the Unity player's part for the AutoChessGame scene. It runs as the Android
// player, frame by frame, reads typed commands from standard input and prints what the screen
// shows after each. The first argument, when given, seeds Random.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using AutoChess;
using AutoChess.Model;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private const string Help = "commands: run SECONDS | click NAME | press BUTTON | screen WIDTH HEIGHT DPI | background | foreground | quit";

    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0], CultureInfo.InvariantCulture));
        }
        Application.platform = RuntimePlatform.Android;
        Scene.Register();
        Scene.Load();
        Console.WriteLine(Help);
        Console.WriteLine("buttons: " + string.Join(" ", Scene.Current.Buttons.Keys));
        Print();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (words[0] == "quit")
            {
                break;
            }
            Console.WriteLine(Execute(words) ? "" : "not done: " + line);
            Print();
        }
    }

    private static bool Execute(string[] words)
    {
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "run":
                Scene.Run(Number(1));
                return true;
            case "click":
                return Scene.Click(words[1]);
            case "press":
                return Scene.Press(words[1]);
            case "screen":
                Screen.width = (int)Number(1);
                Screen.height = (int)Number(2);
                Screen.dpi = Number(3);
                Engine.Step(Scene.FrameTime);
                return true;
            case "background":
            case "foreground":
                Engine.SendApplicationPause(words[0] == "background");
                return true;
            default:
                Console.WriteLine(Help);
                return false;
        }
    }

    private static void Print()
    {
        var scene = Scene.Current;
        if (scene == null || scene.GameUI == null)
        {
            Console.WriteLine("screen: empty scene");
            return;
        }
        Console.WriteLine($"state: {scene.Status.text} {scene.TimeCurrent.text} (total {scene.TimeTotal.text}) | {scene.RoundNum.text} | gold {scene.Gold.text} | chess {scene.Chess.text}{(scene.Chess.color.g < 1 ? " (over the limit)" : "")}");
        var artefacts = string.Join(" ", scene.ArtefactIcons.Where(x => x.gameObject.activeSelf).Select(x => x.sprite?.name));
        Console.WriteLine($"panel: {scene.UnitName.text} | {scene.Level.text} | {scene.Health.text} | {scene.Damage.text} | {scene.Descr.text} | artefacts: {artefacts}");
        if (scene.Hint.gameObject.activeSelf)
        {
            Console.WriteLine("hint: " + scene.Hint.text);
        }
        if (scene.Shop.gameObject.activeInHierarchy)
        {
            string Offer(UnityEngine.UI.Text[] texts) => $"{texts[0].text} ({texts[1].text}) {texts[2].text}";
            Console.WriteLine("shop: " + string.Join(" | ", scene.ShopItems.Select((x, i) =>
                $"buy{i} " + (x.gameObject.activeSelf ? Offer(x.GetComponentsInChildren<UnityEngine.UI.Text>()) : "sold"))));
        }
        var health = typeof(UnitBase).GetField("parameters", BindingFlags.Instance | BindingFlags.NonPublic);
        var cells = Enumerable.Range(0, 64).Select(i => scene.Field.GetCellByCoord(new CellCoords { x = i / 8, y = i % 8 })).Concat(scene.Slots);
        var units = cells.Where(x => x != null && scene.Field.GetUnitByCell(x) != null).Select(x =>
        {
            var unit = scene.Field.GetUnitByCell(x);
            return $"{x.name} {unit.GetDef().unitId}{(unit.IsEnemy() ? "(enemy)" : "")} L{unit.GetLevel() + 1} hp {((UnitParams)health.GetValue(unit)).health}";
        });
        Console.WriteLine("board: " + string.Join(" | ", units));
        Console.WriteLine("shown: " + string.Join(" ", scene.Buttons.Where(x => x.Value.button && x.Value.button.activeInHierarchy).Select(x => x.Key))
            + (scene.PauseButton.activeInHierarchy ? $" (pause label {scene.PauseText.text})" : ""));
        Console.WriteLine($"banner {scene.BannerPanel.sizeDelta.y} | main panel {scene.MainPanel.sizeDelta.y} | banner sprite {scene.OfflineBanner.GetComponent<UnityEngine.UI.Image>().sprite?.name}");
        if (scene.Tutor.gameObject.activeInHierarchy && scene.Pages.Any(x => x.activeInHierarchy))
        {
            Console.WriteLine("tutorial: " + scene.Pages.First(x => x.activeInHierarchy).name);
        }
        if (scene.YesNoPanel.activeSelf)
        {
            Console.WriteLine($"asks: {scene.YesNoTitle.text} {scene.YesNoMessage.text} (yes / no)");
        }
        if (GameObject.Find("Artefact(Clone)") != null)
        {
            Console.WriteLine("an artefact lies on the board: click Artefact(Clone)");
        }
        if (scene.GameOverPanel.activeSelf)
        {
            Console.WriteLine("GAME OVER");
        }
    }
}
