using UnityEngine;

/// <summary>
/// Extension methods for Components.
/// </summary>
public static class ComponentExtensions 
{
    /// <summary>
    /// Searches a component and returns a child gameObject.
    /// Use FindDeep for complex hierarchies.
    /// </summary>
    /// <param name="self">Self.</param>
    /// <param name="name">Name.</param>
    public static GameObject FindDeep (this Component self, string name)
    {
        // Searches active children only.
        return self.FindDeep (name, false);
    }
    
    /// <summary>
    /// Searches a component and returns a child gameObject.
    /// Use FindDeep for complex hierarchies.
    /// </summary>
    /// <param name="self">Self.</param>
    /// <param name="name">Name.</param>
    /// <param name="includeInactive">If set to <c>true</c> include inactive.</param>
    public static GameObject FindDeep (this Component self, string name, bool includeInactive)
    {
		Transform childTr; 

		// The result includes self's own Transform, so self's object can match its own name.
		Transform[] arrTr = self.GetComponentsInChildren<Transform>(includeInactive);

		for( int i = 0; i < arrTr.Length; i++){
			childTr = arrTr[i];
			// The first match in array order wins; later objects with the same name are never
			// returned.
			if (childTr.name == name){
				return childTr.gameObject;
			}
		}
		return null;
    }
}
