using System.Collections.Generic;
using Game.Data;
using UnityEngine;
using Xunit;

public class DungeonDataTests
{
    [Theory]
    [InlineData(0, 1)]   // below the first entry
    [InlineData(5, 5)]   // inside a range, from its first floor
    [InlineData(12, 10)] // past the last
    public void GetFloorPicksTheEntryWhoseRangeHoldsTheFloor(int floorNum, int expectedNumber)
    {
        var data = ScriptableObject.CreateInstance<DungeonData>();
        data.Floors = new List<DungeonFloorParameter>
        {
            new DungeonFloorParameter { Number = 1 },
            new DungeonFloorParameter { Number = 5 },
            new DungeonFloorParameter { Number = 10 },
        };

        Assert.Equal(expectedNumber, data.GetFloor(floorNum).Number);
    }
}
