/*
 * Pages a horizontal scroll view across four stops at 0, 1/3, 2/3 and 1. Dragging moves the
 * scrollbar directly, releasing snaps to the next stop in the drag direction, and Update animates
 * the snap. Landing on stop index 2 resumes play; any other stop pauses it. Exiting resumes play
 * and runs the callback given to Show once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelMenu : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollview;

    private DelegateParam0 callback;

    void Start ()
    {
		
	}
	
	private float valueBegin;
	private float valueNext;
	Vector3 prevPos;
	float aUnitScrollRatio = 0.33333333f;
	bool bAni;
	float delta;
	private void Update ()
    {
		 if (bAni)
		{
			scrollview.horizontalScrollbar.value += delta * Time.deltaTime;

			if(delta > 0)
			{
				if(scrollview.horizontalScrollbar.value >= valueNext)
				{
					scrollview.horizontalScrollbar.value = valueNext;
					bAni = false;

					scrollview.enabled = false;
				}
			}
			else
			{
				if(scrollview.horizontalScrollbar.value <= valueNext)
				{
					scrollview.horizontalScrollbar.value = valueNext;
					bAni = false;

					scrollview.enabled = false;
				}
			}
		}
    }

	private void ScrollViewOff()
    {
		scrollview.enabled = false;
    }

	public void Show(int where, DelegateParam0 cb)
    {
		callback = cb;

		gameObject.SetActive(true);
		scrollview.enabled = true;
		scrollview.horizontalScrollbar.value = where * aUnitScrollRatio;
		// The scroll view stays enabled for only 0.1 seconds after the position is set. A finished
		// snap in Update disables it the same way.
		Invoke("ScrollViewOff", 0.1f);

		if(where != 2)
        {
			PanelPlay.Instance.Stop();
        }
        else
        {
			PanelPlay.Instance.Resume(true);
		}
	}

	public void OnClickExit()
	{
		gameObject.SetActive(false);
		PanelPlay.Instance.Resume(true);

		if(callback != null)
        {
			callback();
			callback = null;
        }
	}

	public void OnDragBegin()
    {
		scrollview.enabled = true;
		bAni = false;
		prevPos = Input.mousePosition;
		
		valueBegin = scrollview.horizontalScrollbar.value;
		valueNext = scrollview.horizontalScrollbar.value;
	}

	public void OnDragEnd()
    {
		// This local holds the scrollbar value, not the speed field. Moving right picks the first
		// stop at or above it, and moving left picks the last stop at or below it. For example,
		// dragging from 1/3 to 0.45 snaps to 2/3 and resumes play.
		float delta = (scrollview.horizontalScrollbar.value);

		if(delta > valueBegin) 
	    {
		    for(int i=0; i<4; i++)
		    {
			    valueNext = i * aUnitScrollRatio;
			    if(delta <= valueNext)
			    {
                    if(i != 2)
                    {
					    PanelPlay.Instance.Stop();
                    }
                    else
                    {
					    PanelPlay.Instance.Resume(true);
				    }
				    break;
			    }
			    
		    }
	    }
	    else if(delta < valueBegin)
	    {
		    for(int i=3; i >= 0; i--)
		    {
			    valueNext = i * aUnitScrollRatio;
			    if(delta >= valueNext)
			    {
                    if(i != 2)
                    {
					    PanelPlay.Instance.Stop();
                    }
                    else
                    {
					    PanelPlay.Instance.Resume(true);
				    }
				    break;
			    }
		    }
	    }

	    if(scrollview.horizontalScrollbar.value != valueNext)
	    {
		    bAni = true;
		    // Speed is the gap divided by one third, so every snap takes about a third of a second
		    // whatever the distance.
		    this.delta = (valueNext - scrollview.horizontalScrollbar.value) / aUnitScrollRatio;
	    }
    }

	public void OnDrag()
    {
		// A drag across the full screen width moves exactly one page.
		float value = (prevPos.x - Input.mousePosition.x) / Screen.width;
		scrollview.horizontalScrollbar.value += value * aUnitScrollRatio;
		prevPos = Input.mousePosition;
	}
}
