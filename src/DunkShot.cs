/*
 * Moves a dunk-shot effect object and switches its three particle objects on or off by an integer
 * level; a negative level hides them all.
 */
using UnityEngine;

public class DunkShot : MonoBehaviour
{
    [SerializeField] private GameObject _particle1;
    [SerializeField] private GameObject _particle2;
    [SerializeField] private GameObject _particle3;

    public void SetPosition(Vector3 position)
    {
        this.transform.position = position;
    }

    public void SetDegree(int degree)
    {
        if (degree == 0)
        {
            _particle1.SetActive(true);
            _particle2.SetActive(false);
            _particle3.SetActive(false);
        }
        else if (degree == 1)
        {
            // Leaves the first particle as it was, so calling SetDegree(0) and then SetDegree(1)
            // shows both particles.
            _particle2.SetActive(true);
            _particle3.SetActive(false);
        }
        else if (degree == 2)
        {
            _particle3.SetActive(true);
        }
        else if (degree < 0)
        {
            // Any negative degree hides all three; a degree above 2 matches no branch and changes
            // nothing.
            _particle1.SetActive(false);
            _particle2.SetActive(false);
            _particle3.SetActive(false);
        }
    }
}
