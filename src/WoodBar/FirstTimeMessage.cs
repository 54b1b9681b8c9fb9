/*
 * A one-time message that disables the game's input manager while it is visible, starts a tutorial
 * hand animation and spawns dust as its child. Any left mouse press or the Space key closes it,
 * which re-enables input and notifies the wheel and the tutorial.
 */
using MideRel;
using UnityEngine;

public class FirstTimeMessage : MonoBehaviour,ITouchable
{
    public GameObject DustPrefab;
    private GameObject _dust;

    public void Show()
    {
        JellyServiceLocator.InputManager.Enabled = false;
        Destroy(GetComponent<Collider>());
        gameObject.SetActive(true);
        TutorialManager.Instance.EnableTutorialHandAnimation(TutorialAssets.HandAnimations.PressButtonAnimation, true, 3, 5);

        _dust = Instantiate(DustPrefab);
        _dust.transform.parent = transform;


    }

    void Update()
    {

        // Polls Unity's raw input, which still works while the input manager is disabled; Update
        // runs only while this object is active.
        if (Input.GetMouseButtonDown(0)
            || Input.GetKeyDown(KeyCode.Space))
        {
            OnTouch();
        }
    }

    public void Hide()
    {
        Destroy(_dust);
        gameObject.SetActive(false);
    }

	#region ITouchable implementation

	public void OnTouch()
	{
        JellyServiceLocator.InputManager.Enabled = true;
        Hide();
        JellySingletonHolder<IWheel, Wheel>.Instance.FirstTimeMessage();
		TutorialManager.Instance.OnCloseFirstTimeMessage();
	}

	public void OnRelease()
	{

	}

	#endregion
}
