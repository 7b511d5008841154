using System.Linq;
using DorriVia.AR;
using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace DorriVia.Tests
{
    public class ARScratch
    {
        readonly ITestOutputHelper o; public ARScratch(ITestOutputHelper o) { this.o = o; new ARTests(); }
        static float Alpha(float y) => Object.FindObjectsOfType<UpdatePreviewPlane>().First(p => Mathf.Abs(p.transform.localPosition.y - y) < 0.001f).GetComponent<Renderer>().material.GetColor("_TintColor").a;
        [Fact]
        public void LeaveToFloor()
        {
            using var app = new AppRun();
            AppRun.Do("wait 1", "click ViewModeButton", "plane floor 0 -1.4 0 3", "pose 0 0 0 45 0", "wait 1.5");
            AppRun.Do("plane right 1.5 -0.65 2 1", "click OcclusionButton", "wait 7.5");
            o.WriteLine("start " + Alpha(-0.65f));
            AppRun.Do("pose 0 0 0 15.64 36.87", "wait 0.5");
            o.WriteLine("pointed " + Alpha(-0.65f));
            AppRun.Do("pose 0 0 0 45 0", "wait 8");
            o.WriteLine("left to floor, 8 s later " + Alpha(-0.65f));
        }
    }
}
