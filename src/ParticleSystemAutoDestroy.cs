/*
 * Returns this object to a pool once none of its particle systems is still playing.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour {
    
    private ParticleSystem[] psArray;
    public string poolKey;

    public void Start() {
        // Collected once, including systems on this object itself; the array is kept when the
        // object is reused from the pool.
        psArray = GetComponentsInChildren<ParticleSystem>();
        
    }

    public void Update() {
        // If no particle system was found, the object is never pooled.
        if (psArray.Length > 0) {
            bool shouldDestroyGameObject = true;
            for (int i = 0; i < psArray.Length; i++) {
                if (psArray[i].isPlaying) {
                    shouldDestroyGameObject = false;
                }
            }
            if (shouldDestroyGameObject) {
                GameStateManager.instance.PushToPool(poolKey, gameObject);
                // Deactivating after pushing also stops further Update calls until the object is
                // reused.
                gameObject.SetActive(false);
            }
        }
    }
}
