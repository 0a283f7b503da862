/*
 * Tracks pressed ids as bits; IsTrickTouched is true only when ids 0 through 3 are all down and no
 * other id is.
 */
using UnityEngine;

public class TrickTouchDetector : MonoBehaviour
{
  private int temp;

  public bool IsTrickTouched
  {
    get { return temp == ((0x1 << 0) | (0x1 << 1) | (0x1 << 2) | (0x1 << 3)); }
  }

  public void Down(int id = 0)
  {
    temp |= 0x1 << id;

  }
  public void Up(int id = 0)
  {
    temp &= ~(0x1 << id);
  }
}
