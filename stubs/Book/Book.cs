// Stand-in for the page-curl book asset (global namespace): a book with a current page that an
// AutoFlip turns, two pages a flip; when a flip has taken its flip time the book raises onFlip.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Book : MonoBehaviour
{
    public int currentPage;
    public UnityEvent onFlip = new UnityEvent();
}

public class AutoFlip : MonoBehaviour
{
    public Book book;
    public float flipTime = 0.5f;

    public void FlipRightPage()
    {
        StartCoroutine(Flip(2));
    }

    public void FlipLeftPage()
    {
        StartCoroutine(Flip(-2));
    }

    IEnumerator Flip(int pages)
    {
        yield return new WaitForSeconds(flipTime);
        book.currentPage += pages;
        book.onFlip.Invoke();
    }
}
