/*
 * Holds the processes found by one miner scan. Add stores a copy of each MinerInfo and Get returns
 * a new copy, so editing a returned entry never changes the list.
 */
using System.Collections.Generic;

namespace OpenAVServiceMode.EnginePelmevel
{
    internal class ArrayMiner
    {
        private List<MinerInfo> act= new List<MinerInfo>();


        public ArrayMiner()
        {
            
        }

        public ArrayMiner(ArrayMiner ext)
        {

        }

        public bool isEmpty()
        {
            return act.Count == 0;
        }

        public int Size()
        {
            return act.Count;
        }


        public MinerInfo Get(int i)
        {
            return new MinerInfo(act[i]);
        }

        public void Add(MinerInfo info)
        {
            act.Add(new MinerInfo(info));
        }
    }

}
