/*
 * Forwards Unity's 2D and 3D trigger and collision callbacks to UnityEvents set in the inspector,
 * so other components can react without a script of their own. An optional tag list limits which
 * colliders count; when the list is empty, every contact passes. All 2D handlers and the 3D
 * trigger enter apply that filter, while the other five 3D handlers invoke their events without
 * it.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollisionEvents : MonoBehaviour
{
    public UnityEvent onTriggerEnterEvent;
    public UnityEvent onTriggerStayEvent;
    public UnityEvent onTriggerExitEvent;
    public UnityEvent onCollisionEnterEvent;
    public UnityEvent onCollisionStayEvent;
    public UnityEvent onCollisionExitEvent;

    /// <summary>
    /// A match on any one entry is enough, and an empty array turns filtering off.
    /// </summary>
    [SerializeField] string[] requiredTag;

    #region 2d

    /// <summary>
    /// Checks the other collider's tag against each entry and returns without invoking when none
    /// match.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (requiredTag.Length != 0)
        {
            bool found = false;
            foreach (string tag in requiredTag)
            {
                if (collision.CompareTag(tag))
                {
                    found = true;
                }
            }
            if (!found)
            {
                return;
            }
        }


        onTriggerEnterEvent.Invoke();
    }

    /// <summary>
    /// Runs on every physics step while the overlap lasts, so its listeners can fire many times.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (requiredTag.Length != 0)
        {
            bool found = false;
            foreach (string tag in requiredTag)
            {
                if (collision.CompareTag(tag))
                {
                    found = true;
                }
            }
            if (!found)
            {
                return;
            }
        }

        onTriggerStayEvent.Invoke();
    }

    /// <summary>
    /// Fires once when the overlap ends, under the same tag rule.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (requiredTag.Length != 0)
        {
            bool found = false;
            foreach (string tag in requiredTag)
            {
                if (collision.CompareTag(tag))
                {
                    found = true;
                }
            }
            if (!found)
            {
                return;
            }
        }

        onTriggerExitEvent.Invoke();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (requiredTag.Length != 0)
        {
            bool found = false;
            foreach (string tag in requiredTag)
            {
                // Collision2D.collider is the other object's collider, so the tag is read from
                // whatever was hit, not from this object.
                if (collision.collider.gameObject.CompareTag(tag))
                {
                    found = true;
                }
            }
            if (!found)
            {
                return;
            }
        }

        onCollisionEnterEvent.Invoke();
    }

    /// <summary>
    /// Fires on each physics step while the contact lasts.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (requiredTag.Length != 0)
        {
            bool found = false;
            foreach (string tag in requiredTag)
            {
                if (collision.collider.gameObject.CompareTag(tag))
                {
                    found = true;
                }
            }
            if (!found)
            {
                return;
            }
        }
        onCollisionStayEvent.Invoke();
    }

    /// <summary>
    /// Fires when the contact ends, after the same tag check.
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision)
    {
        if (requiredTag.Length != 0)
        {
            bool found = false;
            foreach (string tag in requiredTag)
            {
                if (collision.collider.gameObject.CompareTag(tag))
                {
                    found = true;
                }
            }
            if (!found)
            {
                return;
            }
        }
        onCollisionExitEvent.Invoke();
    }

    #endregion

    #region 3d

    /// <summary>
    /// Uses the same tag filter as the 2D version, with the 3D Collider.
    /// </summary>
    private void OnTriggerEnter(Collider collision)
    {
        if (requiredTag.Length != 0)
        {
            bool found = false;
            foreach (string tag in requiredTag)
            {
                if (collision.CompareTag(tag))
                {
                    found = true;
                }
            }
            if (!found)
            {
                return;
            }
        }


        onTriggerEnterEvent.Invoke();
    }

    /// <summary>
    /// Has no tag check, so any collider's overlap fires the stay event.
    /// </summary>
    private void OnTriggerStay(Collider collision)
    {
        onTriggerStayEvent.Invoke();
    }

    private void OnTriggerExit(Collider collision)
    {
        onTriggerExitEvent.Invoke();
    }

    /// <summary>
    /// Invoked for every 3D collision, whatever requiredTag holds.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        onCollisionEnterEvent.Invoke();
    }

    private void OnCollisionStay(Collision collision)
    {
        onCollisionStayEvent.Invoke();
    }

    private void OnCollisionExit(Collision collision)
    {
        onCollisionExitEvent.Invoke();
    }

    #endregion
}
