using UnityEngine;

/// <summary>
/// A simple animation of shine + particles that is expecting to be placed on top
/// of an ItemContainer.
/// </summary>
public class NewItemShine : MonoBehaviour
{
    public Animation Animation;
    public ParticleSystem Particles;


    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Play()
    {
        gameObject.SetActive(true);
        Animation.Play();
        Particles.Play();
    }
}
