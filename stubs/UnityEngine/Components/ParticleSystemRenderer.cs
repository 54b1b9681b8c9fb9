// Stand-in for the Unity engine: ParticleSystemRenderer, the renderer of a ParticleSystem.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
