// Unity's part: builds the scenes, runs the frames, and plays the player and the other side of each service, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Facebook.Unity;
using GameServer;
using GooglePlayGames;
using IXTEVIO.Models;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Drives the game from a text script. Start registers and loads the scenes, and Run executes
    /// one line, stepping one frame after each input command.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Each acting command advances the engine by this 60th of a second.
        /// </summary>
        const float Frame = 1f / 60;

        public static LocalGameServer Server { get; private set; }

        public static void Start()
        {
            // The engine, the service hosts and the RTM listener are cleared so a second Start
            // begins from nothing. The previous server is stopped before its replacement starts.
            Engine.Reset();
            PlayGamesHost.Reset();
            FBHost.Reset();
            AdsHost.Reset();
            RTMListener.Instance = null;
            Server?.Stop();
            Server = new LocalGameServer();
            Server.Start();
            Engine.Scene(0, Boot.Level0);
            Engine.Scene(1, Boot.Level1);
            Engine.Scene(2, Home.Build);
            // Scenes 0 and 1 are the boot levels and 2 is home. Each map gets an arena scene from
            // 3 upwards; with four maps those are scenes 3 to 6.
            for (int i = 0; i < Home.Maps; i++) Engine.Scene(3 + i, Arena.Build);
            Engine.Load(0);
        }

        public static void Stop()
        {
            Server.Stop();
        }

        // Runs one command; returns what it shows.
        public static string Run(string line)
        {
            var a = Split(line);
            // A blank line or a line of spaces does nothing.
            if (a.Count == 0) return "";
            try
            {
                switch (a[0])
                {
                    // These commands only read state or wait, so no frame is stepped after them.
                    case "wait": Engine.Wait(Number(a[1])); return "";
                    case "show": return Show();
                    case "sent": return Sent();
                    case "quit": return "";
                    case "server": return ServerCommand(a);
                }
                string shown = Act(a, line);
                // The frame runs after Act, so every action on the line is applied before the game
                // updates.
                Engine.Step(Frame);
                return shown;
            }
            catch (Exception e)
            {
                // Errors from Call arrive wrapped by reflection and are unwrapped to show the
                // game's own message. Any failure, including a missing argument word, becomes an
                // "error:" line instead of ending the script.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                return "error: " + e.Message;
            }
        }

        #region Commands

        // The player's input and the services' side; a frame runs after each. Several presses, or touches
        // (X Y PHASE each, fingers 0, 1...), given on one line happen in the same frame.
        static string Act(List<string> a, string line)
        {
            switch (a[0])
            {
                case "call": return Call(Find(a[1]), a[2], a.GetRange(3, a.Count - 3));
                // SendMessage calls OnClick on every component of the found object.
                case "click": Find(a[1]).SendMessage("OnClick"); return "";
                case "axis": Engine.SetAxis(a[1], Number(a[2])); return "";
                case "press":
                    for (int i = 1; i < a.Count; i++) Engine.Press(a[i]);
                    return "";
                case "touch":
                    // Words come in triples, and the finger index is i / 3: i = 1 gives finger 0
                    // and i = 4 gives finger 1. An incomplete trailing triple is ignored, and
                    // phases parse case-insensitively.
                    for (int i = 1; i + 2 < a.Count; i += 3)
                        Engine.Touch(new Vector2(Number(a[i]), Number(a[i + 1])), (TouchPhase)Enum.Parse(typeof(TouchPhase), a[i + 2], true), i / 3);
                    return "";
                case "pause": Engine.Pause(true); return "";
                case "resume": Engine.Pause(false); return "";
                case "gui": Engine.ClickGui(Tail(line, 1)); return "";
                case "signin": PlayGamesHost.PlayerName = Tail(line, 1); return "";
                case "signout": PlayGamesPlatform.Instance.SignOut(); return "";
                // The count is a[2]; any first word other than "skip" makes the reward count as
                // earned.
                case "ad": AdsHost.MakeRewardAvailable((int)Number(a[2]), a[1] != "skip"); return "";
                case "fb":
                    if (a[1] == "user") FBHost.SetUser(a[2], string.Join(" ", a.GetRange(3, a.Count - 3)));
                    else FBHost.AddFriend(a[2], string.Join(" ", a.GetRange(3, a.Count - 4)), int.Parse(a[a.Count - 1]));
                    return "";
                case "room": PlayGamesHost.ConnectRoom(); return "";
                case "peer":
                    if (a[1] == "join") PlayGamesHost.AddPeer(a[2], string.Join(" ", a.GetRange(3, a.Count - 3)));
                    else if (a[1] == "leave") PlayGamesHost.RemovePeer(a[2]);
                    else if (a[1] == "say") PlayGamesHost.Deliver(a[2], Encoding.ASCII.GetBytes(Tail(line, 3)));
                    else break;
                    return "";
            }
            throw new ArgumentException("unknown command " + line);
        }

        static string ServerCommand(List<string> a)
        {
            switch (a[1])
            {
                case "version": Server.Version = string.Join(" ", a.GetRange(2, a.Count - 2)); break;
                // Offsets add up, so "server clock 30" run twice moves the clock 60 seconds.
                case "clock": Server.ClockOffsetSeconds += Number(a[2]); break;
                case "stop": Server.Stop(); break;
                default: throw new ArgumentException("unknown command server " + a[1]);
            }
            return "";
        }

        // The method of that name on the object's components, with the arguments converted to its parameters (or a field's value).
        static string Call(GameObject go, string method, List<string> args)
        {
            // DeclaredOnly, combined with walking BaseType, looks at each class's own methods
            // once, from the most derived class up. The first method whose name and argument count
            // fit is invoked.
            const BindingFlags Any = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static
                | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var c in go.GetComponents<Component>())
            {
                for (var t = c.GetType(); t != null; t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(Any))
                    {
                        var ps = m.GetParameters();
                        // A method fits when the word count is at least its required parameters
                        // and at most all of them.
                        if (m.Name != method || args.Count > ps.Length || args.Count < Array.FindAll(ps, p => !p.IsOptional).Length) continue;
                        var values = new object[ps.Length];
                        // Missing trailing arguments take the parameters' declared defaults.
                        for (int i = 0; i < ps.Length; i++) values[i] = i < args.Count ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
                        object result = m.Invoke(m.IsStatic ? null : c, values);
                        // A void method shows nothing, and a null result shows "null".
                        return m.ReturnType == typeof(void) ? "" : result?.ToString() ?? "null";
                    }
                }
            }
            foreach (var c in go.GetComponents<Component>())
            {
                var f = c.GetType().GetField(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A field is read only when no arguments were given, and only after no method
                // matched on any component.
                if (f != null && args.Count == 0) return f.GetValue(c)?.ToString() ?? "null";
            }
            throw new ArgumentException("no method " + method + " on " + go.name);
        }

        static object Convert(string s, Type type)
        {
            // The word null gives null for any parameter type.
            if (s == "null") return null;
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(GameObject)) return Find(s);
            // For component parameters the word names an object, and its first component of that
            // type is passed.
            if (typeof(Component).IsAssignableFrom(type)) return Find(s).GetComponent(type);
            if (type == typeof(Collision2D)) return new Collision2D(Find(s).GetComponent<Collider2D>());
            // Everything else converts with the invariant culture, so "1.5" becomes 1.5 whatever
            // the machine's locale.
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Screen and room

        // Active popups, active labels and buttons, GUI boxes, then what happened since the last show.
        static string Show()
        {
            var lines = new List<string>();
            foreach (var p in Object.FindObjectsOfType<DXPopup>())
                if (p.IsShowing) lines.Add("popup " + p.name);
            foreach (var l in Object.FindObjectsOfType<UILabel>())
                if (l.enabled && !string.IsNullOrEmpty(l.text)) lines.Add(l.transform.parent?.name + "/" + l.name + ": " + l.text);
            var buttons = new List<string>();
            foreach (var b in Object.FindObjectsOfType<UIButton>())
                if (b.enabled && !buttons.Contains(b.name)) buttons.Add(b.name);
            if (buttons.Count > 0) lines.Add("buttons: " + string.Join(" ", buttons));
            foreach (var g in Engine.DrawGui()) lines.Add("gui " + g);
            lines.AddRange(Engine.Records);
            // Records are cleared after reporting, so each show lists only what happened since the
            // previous one.
            Engine.Records.Clear();
            return string.Join("\n", lines);
        }

        // The messages sent to the room, read as the other players read them.
        static string Sent()
        {
            var lines = new List<string>();
            foreach (var data in PlayGamesHost.Outbox)
            {
                string text = Encoding.ASCII.GetString(data);
                // Payloads starting with "{" are listed raw as state. Everything else is decoded
                // as a NetGameMessage.
                if (text.StartsWith("{"))
                {
                    lines.Add("state " + text);
                    continue;
                }
                var m = new NetGameMessage();
                m.Deserialize(data);
                var s = new StringBuilder("msg " + m.Order + " " + m.Type);
                // Only the fields that carry a value are appended after order and type.
                if (m.Grounded.HasValue) s.Append(" grounded=" + m.Grounded);
                if (m.NegativeBuff.HasValue) s.Append(" buff=" + m.NegativeBuff);
                if (m.Position.HasValue) s.Append(" pos=" + Vec(m.Position.Value));
                if (m.Velocity.HasValue) s.Append(" vel=" + Vec(m.Velocity.Value));
                if (m.Speed.HasValue) s.Append(" speed=" + m.Speed);
                if (m.FacingDirection.HasValue) s.Append(" facing=" + m.FacingDirection);
                if (m.HP.HasValue) s.Append(" hp=" + m.HP);
                if (m.Combo.HasValue) s.Append(" combo=" + m.Combo);
                if (m.RPCName != null) s.Append(" rpc=" + m.RPCName + "(" + string.Join(", ", m.RPCArgs ?? new string[0]) + ")");
                lines.Add(s.ToString());
            }
            // The outbox is emptied, so each sent lists only new messages.
            PlayGamesHost.Outbox.Clear();
            return string.Join("\n", lines);
        }

        static string Vec(Vector2 v)
        {
            // Up to two decimals and no trailing zeros: (3, 1.257) shows as "3,1.26".
            return v.x.ToString("0.##", CultureInfo.InvariantCulture) + "," + v.y.ToString("0.##", CultureInfo.InvariantCulture);
        }

        #endregion

        #region Parsing

        // NAME, NAME#N (the Nth active object of that name) or a path PARENT/NAME.
        static GameObject Find(string name)
        {
            int hash = name.LastIndexOf('#');
            // A '#' at position 0 is part of the name. When the suffix isn't a number, the whole
            // text goes to GameObject.Find. For "Player#2", active transforms named Player are
            // counted in the order returned and the second is taken.
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n))
            {
                name = name.Substring(0, hash);
                foreach (var t in Object.FindObjectsOfType<Transform>())
                    if (t.name == name && --n == 0) return t.gameObject;
            }
            else if (GameObject.Find(name) is GameObject go)
            {
                return go;
            }
            // A count beyond the matches, a count of zero or an unfound name all end here.
            throw new ArgumentException("no active object " + name);
        }

        // The line after its first words, as typed.
        static string Tail(string line, int words)
        {
            // The regex skips leading space and the given number of words with their following
            // space. Tail("peer say 3 hi  there", 3) gives "hi  there" with its inner spacing
            // kept.
            return line.Substring(Regex.Match(line, @"^\s*(\S+\s+){" + words + "}").Length).Trim();
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // Words, or "quoted words".
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                // Quotes toggle grouping and are dropped, so say "a b" c splits into say, a b and
                // c. A pair of quotes with nothing between them yields an empty word.
                if (ch == '"') quoted = !quoted;
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                    continue;
                }
                else word.Append(ch);
                any = true;
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        #endregion
    }
}
