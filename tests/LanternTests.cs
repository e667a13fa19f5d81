/*
 * Checks that the Lantern mod, loaded through Game.Start, puts its lamp clone in the yard and a
 * light clone under the garage's LightGarage3, comparing positions as two-decimal Vector3 strings.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LanternTests
    {
        [Fact]
        public void PutsTheLampInTheYardAndItsLightUnderTheGarageLight()
        {
            Game.Start(new Lantern.Lantern());
            Assert.Equal("(-10.00, -0.60, 22.00)", GameObject.Find("Lamp 1(Clone)").transform.position.ToString());
            Transform garageLight = GameObject.Find("YARD").transform.Find("Building/Dynamics/HouseElectricity/ElectricAppliances/Garage/LightGarage3");
            Assert.Equal("(-10.00, 1.40, 22.05)", garageLight.Find("Light(Clone)").position.ToString());
        }
    }
}
