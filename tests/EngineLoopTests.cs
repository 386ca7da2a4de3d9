using UnityEngine;
using Xunit;

namespace Tests
{
    // The game's scripts driven through the stand-in's frame loop: Start, Update and Destroy at the frame's end.
    public class EngineLoopTests
    {
        [Fact]
        public void DestroyObjectOnTime_RemovesItsObjectWhenTheTimeHasPassed()
        {
            EngineLoop.Reset();
            var go = new GameObject("Smoke");
            go.AddComponent<DestroyObjectOnTime>().time = 0.5f;

            EngineLoop.Run(20);
            Assert.True(go);
            EngineLoop.Run(20);
            Assert.False(go);
            Assert.Null(GameObject.Find("Smoke"));
        }
    }
}
