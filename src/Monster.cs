using UnityEngine;

/// <summary>
/// Holds references to the head and both hands for other components to use.
/// </summary>
public class Monster : MonoBehaviour
{
  public MonsterHead   head;
  public MonsterHand   leftHand;
  public MonsterHand   rightHand;

	// Use this for initialization
	void Start ()
  {
	}
	
	// Update is called once per frame
	void Update ()
  {
	}
}
