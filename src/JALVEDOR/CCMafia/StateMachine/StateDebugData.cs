/*
 * Collects name/value text pairs describing one state for debugging. Each instance is stamped with
 * the state name and the real time since startup at creation. Pairs keep insertion order and
 * duplicates are allowed. ToString renders them as indented lines, and both enumerators walk the
 * same list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.CCMafia.StateMachine
{
    public class StateDebugData : IEnumerable<KeyValuePair<string, string>>
    {
        private ICollection<KeyValuePair<string, string>> data;

        public StateDebugData(string pStateName)
        {
            this.data = new List<KeyValuePair<string, string>>();
            this.StateName = pStateName;
            // The timestamp is captured once at construction, not when data is added.
            this.Timestamp = Time.realtimeSinceStartup;
        }

        public string StateName { get; private set; }
        public float Timestamp { get; private set; }
        
        public void AddData( string pName, string pData )
        {
            this.data.Add(new KeyValuePair<string, string>(pName, pData));
        }
        
        public override string ToString()
        {
            // A pair named Target with value 4 adds a newline, a tab and "Target: 4" after the
            // state line.
            string s = "\nState: " + StateName;
            foreach( KeyValuePair<string, string> dataPair in this.data ) {
                s += "\n\t" + dataPair.Key + ": " + dataPair.Value;
            }

            return s;
        }

        // Note: Explicit interface implementation
        IEnumerator IEnumerable.GetEnumerator()
        {
             return this.data.GetEnumerator();
        }
        
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return this.data.GetEnumerator();
        }        
    }
}
