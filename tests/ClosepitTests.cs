/*
 * Tests the closepit mod by clicking its button through the camera. A click places Camera.main,
 * presses the left mouse button and runs one 0.1-second frame, and further frames let the floor
 * panel slide. The checks read the mod's floor, switch and button objects directly.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ClosepitTests
    {
        readonly closepit.closepit pit = new closepit.closepit();
        readonly Loader loader;

        public ClosepitTests()
        {
            // Started in the constructor, so each test sees a freshly built panel.
            loader = Game.Start(pit);
        }

        void ClickFrom(Vector3 position, Vector3 angles)
        {
            Camera.main.transform.position = position;
            Camera.main.transform.eulerAngles = angles;
            Input.Press(KeyCode.Mouse0);
            loader.Frame(0.1f);
        }

        /// <summary>The player stands 2.5 in front of the button and looks at it.</summary>
        void ClickButton() => ClickFrom(new Vector3(-14.7f, 0.845f, 10f), new Vector3(0f, 180f, 0f));

        [Fact]
        public void BuildsThePanelAndTheSwitchWithItsButton()
        {
            Assert.Equal("(0.71, 0.03, 4.97)", pit.floor.transform.localScale.ToString());
            Assert.Equal("(-16.53, -0.59, 3.06)", pit.floor.transform.position.ToString());
            Texture texture = pit.floor.GetComponent<Renderer>().material.mainTexture;
            Assert.Equal(("floor", TextureWrapMode.Repeat), (texture.name, texture.wrapMode));
            Assert.Equal(("switch", "button"), (pit.swit.name, pit.butt.name));
            Assert.Same(pit.swit.transform, pit.butt.transform.parent);
        }

        [Fact]
        public void AClickOnTheButtonOpensThePanelAndTheNextShutsIt()
        {
            ClickButton();
            loader.Frames(10);
            // After the click frame and ten more, the panel has moved 1.5 back along z. The full
            // travel ends 5.01 lower, at -1.95.
            Assert.Equal(3.06f - 1.5f, pit.floor.transform.position.z, 3);
            Assert.Equal(10f, pit.butt.transform.localEulerAngles.x);
            loader.Frames(30);
            Assert.Equal("(-16.53, -0.72, -1.95)", pit.floor.transform.position.ToString());
            ClickButton();
            loader.Frames(40);
            Assert.Equal("(-16.53, -0.59, 3.06)", pit.floor.transform.position.ToString());
            Assert.Equal(350f, pit.butt.transform.localEulerAngles.x);
        }

        [Fact]
        public void ClicksOnAnotherObjectOutOfReachOrWhileSlidingDoNothing()
        {
            // Looking straight down onto the floor panel hits the panel instead of the button. The
            // next click aims at the button from 10.5 away, 8 farther than ClickButton.
            ClickFrom(new Vector3(-16.53f, 3f, 3.06f), new Vector3(90f, 0f, 0f));
            ClickFrom(new Vector3(-14.7f, 0.845f, 18f), new Vector3(0f, 180f, 0f));
            loader.Frames(5);
            // Exact equality holds because the panel has not moved at all.
            Assert.Equal(3.06f, pit.floor.transform.position.z);
            ClickButton();
            loader.Frames(5);
            // This second click comes five frames into the slide and must be ignored, so the panel
            // still ends fully open.
            ClickButton();
            loader.Frames(40);
            Assert.Equal("(-16.53, -0.72, -1.95)", pit.floor.transform.position.ToString());
        }
    }
}
