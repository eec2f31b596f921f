using UnityEngine;
using BUtility;

// The game's model and view, shared by every scene; clearing it gives the next start screen a fresh
// model.
public class MVC : Singleton<MVC> {
    public Model M = ScriptableObject.CreateInstance<Model>();
    public View V = new View();
}
