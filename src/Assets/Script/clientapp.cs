/*
 * Declares clientapp as a subclass of KBEMain with an empty body, so it adds nothing and behaves
 * exactly like KBEMain.
 */
using System; using System.Net; using System.Net.Security; using System.Text.RegularExpressions; using System.IO; using System.Collections; using System.Collections.Generic; using KBEngine; using UnityEngine; using UnityEngine.Events; using UnityEngine.SceneManagement; using UnityEngine.UI;  using Object = System.Object; using LitJson;

public class clientapp : KBEMain {
}
