/*
 * Static scene look-ups for the ss_ components. The FPS, pad and fade managers are found by type
 * on each call, and the sound manager comes from ss_SystemSound.Instance. Objects are found by
 * name, or under a named root through FindDeep.
 */
using UnityEngine;

/// <summary>
/// Scene look-ups shared by the ss_ components.
/// </summary>
public class ss_uo {
	public const string	ROOT_MAIN_3D	= "Root3D";		// 3Dシーンのルートオブジェクト名.

	public static ss_ManageFps GetFps() { return Object.FindObjectOfType(typeof(ss_ManageFps)) as ss_ManageFps; }
	public static ss_SystemPad GetPad() { return Object.FindObjectOfType(typeof(ss_SystemPad)) as ss_SystemPad; }
	public static ss_SystemSound GetSound() { return ss_SystemSound.Instance; }

	//--------------------------------------------
	// オブジェクト検索.
	//--------------------------------------------
	public static GameObject GetObject(string name) { return GameObject.Find(name); }
	/// <summary>
	/// This gives null when no active object has the root name, and includeInactive applies only to
	/// the search among the children.
	/// </summary>
	public static GameObject GetObject(string root, string name, bool includeInactive) {
		GameObject	obj	= GameObject.Find(root);
		if(obj == null) { return null; }
		return FindChild(obj, name, includeInactive);
	}
	public static GameObject FindChild(GameObject obj, string name, bool includeInactive) {
		return obj.transform.FindDeep(name, includeInactive);
	}

	//--------------------------------------------
	// フェード.
	//--------------------------------------------
	private static ss_SystemFade GetFade() { return Object.FindObjectOfType(typeof(ss_SystemFade)) as ss_SystemFade; }
	public static void Fade() {
		ss_SystemFade	fade	= GetFade();
		// With no ss_SystemFade in the scene, this call and FadeIn do nothing.
		if(fade) { fade.Fade(); }
	}
	public static void FadeIn() {
		ss_SystemFade	fade	= GetFade();
		if(fade) { fade.FadeIn(); }
	}
}
