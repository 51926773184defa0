/*
 * Plain data holder pairing a Scene with its root GameObjects, a name and a LoadAsyncWait flag,
 * with no behavior of its own.
 */
using UnityEngine; 
using UnityEngine.SceneManagement; 

public class ss_SceneDataAdditive {
	public Scene SceneData; 
	public GameObject[] Roots = null; 
	public string Name = ""; 
	public bool LoadAsyncWait = false; 
} 
