/*
 * Builds a fixed table of test user names keyed by numeric id, and each instance fills its own
 * dictionary in the constructor. The ids are sparse, so a key should be checked with ContainsKey
 * or TryGetValue before indexing, and Add throws if an id is repeated.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.DebugMenu
{
    public class JalvedorList
    {
        public Dictionary<int, string> Names {get; private set;}

        public JalvedorList()
        {
            Names = new Dictionary<int, string>();
            Names.Add(1, "TestUser01");
            Names.Add(2, "TestUser02");
            Names.Add(3, "TestUser03");
            Names.Add(7, "TestUser07");
            Names.Add(9, "TestUser09");
            Names.Add(8, "TestUser08");
            Names.Add(10, "TestUser10");
            Names.Add(12, "TestUser12");
            Names.Add(13, "TestUser13");
            Names.Add(14, "TestUser14");
            Names.Add(16, "TestUser16");
            Names.Add(17, "TestUser17");
            Names.Add(18, "TestUser18\t");
            Names.Add(20, "TestUser20");
            Names.Add(21, "TestUser21");
            Names.Add(23, "TestUser23");
            Names.Add(38, "TestUser38");
            Names.Add(39, "TestUser39");
            Names.Add(46, "TestUser46");
            Names.Add(51, "TestUser51");
            Names.Add(55, "TestUser55");
            Names.Add(60, "TestUser60");
            Names.Add(95, "TestUser95");
        }
    }
}
