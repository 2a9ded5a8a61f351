/*
 * On-screen debug log. The first Log call creates a GameObject that holds this component and keeps
 * it as the shared instance. Messages are appended line by line, and OnGUI draws them in a scroll
 * box half the screen wide with a Clear button, drawing nothing while the log is empty.
 */
using UnityEngine;
using System.Text;

public class LoggerUtils : MonoBehaviour
{
    static LoggerUtils _instance;

    StringBuilder _logs;
    Vector2 _scrollPosition;

    public static void Log(string message)
    {
        if (_instance == null)
        {
            _instance = new GameObject("_DebugLogger").AddComponent<LoggerUtils>();
            _instance._logs = new StringBuilder();
        }

        _instance._logs.AppendLine(message);
    }

    public static void Clear()
    {
        // Before any Log call there is nothing to clear.
        if (_instance == null)
            return;

        _instance._logs = new StringBuilder();
    }

    // Use this for initialization
    void Start()
    {
        _scrollPosition = Vector2.zero;
    }

    void OnGUI()
    {
        if (_logs.Length == 0)
            return;

        GUILayout.BeginHorizontal();
        
        _scrollPosition = GUILayout.BeginScrollView(
                _scrollPosition, GUILayout.MaxWidth (Screen.width / 2));
        GUILayout.Box(_logs.ToString());
        GUILayout.EndScrollView();

        if (GUILayout.Button("Clear", GUILayout.MinWidth(100), GUILayout.MinHeight(60)))
        {
            Clear();
        }

        GUILayout.EndHorizontal();
    }
}
