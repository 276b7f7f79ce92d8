using UnityEngine;
using JALVEDOR.GameContext;

/// <summary>
/// Keyboard harness: Q, W and E push a context, R replaces the top one and P pops it.
/// </summary>
public class ContextTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// test the GameContextManager
		if(Input.GetKeyDown(KeyCode.Q))
		{
			// A push or replace requested while the manager is busy is logged and refused.
			GameContextManager.Instance.PushContext(new PrintContext("1"));
		}
		if(Input.GetKeyDown(KeyCode.W))
		{
			GameContextManager.Instance.PushContext(new PrintContext("2"));
		}
		if(Input.GetKeyDown(KeyCode.E))
		{
			GameContextManager.Instance.PushContext(new PrintContext("3"));
		}
		if(Input.GetKeyDown(KeyCode.R))
		{
			GameContextManager.Instance.ReplaceContext(new PrintContext("4"));
		}
		if(Input.GetKeyDown(KeyCode.P))
		{
			GameContextManager.Instance.PopContext();
		}
	}
}
