/*
 * Checks that AttackRatioTable keys each Ratio by the AttackType and DefenseType numbers in the
 * XML, so GetRatio takes those one-based numbers as they are.
 */
using JALVEDOR.CCMafia.Data;
using Xunit;

namespace Game.Tests
{
	public class DataTableTests
	{
		[Fact]
		public void AttackRatioTableReadsOneBasedTypes()
		{
			AttackRatioTable table = new AttackRatioTable();
			table.LoadFromXML("<Root><List AttackType=\"1\"><Items DefenseType=\"1\" Ratio=\"1.5\"/><Items DefenseType=\"2\" Ratio=\"0.5\"/></List>"
				+ "<List AttackType=\"2\"><Items DefenseType=\"1\" Ratio=\"2\"/><Items DefenseType=\"2\" Ratio=\"1\"/></List></Root>");
			Assert.Equal(1.5f, table.GetRatio(1, 1));
			Assert.Equal(0.5f, table.GetRatio(1, 2));
			Assert.Equal(2f, table.GetRatio(2, 1));
		}
	}
}
