/*
 * Keeps one persistent twinkle-particle object across scene loads and registers it as
 * g.ui_particle. Later copies destroy themselves in Awake. Loading Title resets the counter and
 * destroys the object, so a new copy can take over.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class UIParticle : MonoBehaviour {

	public GameObject objCamera;

	static int awake_count = 0;

	void Awake(){		
		if (awake_count > 0) {			
			Destroy (this.gameObject);
			return;
		}

		DontDestroyOnLoad (this.gameObject);
		awake_count++;
		g.ui_particle = this;	

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy(){
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode){		
		if (scene.name.Equals ("Title")) {
			awake_count = 0;			
			Destroy (this.gameObject);
		}
	}

	public ParticleSystem[] particle_twinkle;


	public	void	ShowTwinkle(){
		for (int i = 0; i < particle_twinkle.Length; i++) {
			particle_twinkle [i].Play();
		}
	}
}
