/*
 * Scales or zeroes the water's WaveSpeed from the value captured in Awake and registers itself as
 * g.water_animator. It writes that value back on destroy, because sharedMaterial changes affect
 * every renderer using the material.
 */
using UnityEngine;

public class WaterAnimator : MonoBehaviour {
	public	MeshRenderer	waterMeshRenderer;

	private	Vector4		original_wave_speed;

	void Awake(){
		g.water_animator = this;
		original_wave_speed = waterMeshRenderer.sharedMaterial.GetVector ("WaveSpeed");
	}

	void OnDestroy(){
		waterMeshRenderer.sharedMaterial.SetVector ("WaveSpeed", original_wave_speed);
		g.water_animator = null;
	}

	public	void	SetWaveSpeed(float speed){
		Vector4 vec = original_wave_speed * speed;
		waterMeshRenderer.sharedMaterial.SetVector ("WaveSpeed", vec);
	}

	public	void	Pause(){
		waterMeshRenderer.sharedMaterial.SetVector ("WaveSpeed", Vector4.zero);
	}
}
