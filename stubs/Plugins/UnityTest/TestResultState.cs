// Stand-in for Unity Test Tools' TestResultState, the outcome of an in-engine test. The code only
// names the type; no value is used.
namespace UnityTest
{
	public enum TestResultState
	{
	}
}
