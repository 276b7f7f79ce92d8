// Stand-in for Unibill's UnibillState: how the store's initialisation ended.
public enum UnibillState
{
	SUCCESS
}
