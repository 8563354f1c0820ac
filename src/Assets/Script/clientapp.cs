using System; using System.Net; using System.Net.Security; using System.Text.RegularExpressions; using System.IO; using System.Collections; using System.Collections.Generic; using KBEngine; using UnityEngine; using UnityEngine.Events; using UnityEngine.SceneManagement; using UnityEngine.UI; using MANAGER; using Common; using Selfplayer; using Object = System.Object; using GameData; using LitJson;

public class clientapp : KBEMain {
}
