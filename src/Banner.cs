/*
 * Shows a cell's unit count on a label and drives its Animator's UnitsReady flag and NewUnits
 * trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class Banner : MonoBehaviour
{
    private Animator animator;
	public Text BannerLabel;
    
    void Awake()
    {
        animator = GetComponent<Animator>();
    }
    
	public void SetUnits(int units)
	{
		BannerLabel.text = units.ToString();
	}

    public void UnitsReady(bool ready)
    {
        animator.SetBool("UnitsReady", ready);
    }

    public void UnitsChanged(int units)
    {
        // Only a positive count fires the animation.
        if (units > 0)
        {
            animator.SetTrigger("NewUnits");
        }
    }
}
