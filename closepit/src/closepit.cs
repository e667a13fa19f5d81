/*
 * Adds a sliding floor panel and a wall switch to the scene, and moves the panel when the switch's
 * button is clicked. OnLoad builds the textured panel closed at z 3.06 and the switch frame with
 * its button attached. Update reads left clicks only while idle, raycasts from the camera, and
 * sets state so that later frames slide the panel open or shut. Arrival is found by exact position
 * equality, which holds because MoveTowards lands exactly on its target.
 */
using System;
using UnityEngine;
using MSCLoader;

namespace closepit
{
    /// <summary>
    /// state drives the panel: 0 idle and accepting clicks, 1 sliding open toward z -1.95, 2 sliding
    /// shut toward z 3.06.
    /// </summary>
    public class closepit : Mod
    {
        public override string ID => "closepit";
        public override string Name => "closepit";
        public override string Author => "SampleAuthor";
        public override string Version => "1.1.1";
        public override bool UseAssetsFolder => true;
        public GameObject floor;
        public int state;
        public GameObject swit, butt;

        public override void OnLoad()
        {
            // The panel starts closed at z 3.06, and Update compares against this exact value, so
            // the start position and the closing target must stay equal.
            floor = GameObject.CreatePrimitive(PrimitiveType.Cube);
            floor.transform.localScale = new Vector3(0.71f, 0.03f, 4.97f);
            floor.transform.position = new Vector3(-16.53f, -0.59f, 3.06f);
            floor.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            Texture2D load = LoadAssets.LoadTexture(this, "floor.jpg", false);
            floor.GetComponent<Renderer>().material.mainTexture = load;
            floor.GetComponent<Renderer>().material.mainTexture.wrapMode = TextureWrapMode.Repeat;
            
            //frame
            swit = LoadAssets.LoadOBJ(this, "switch.obj", true, false);
            swit.transform.localScale = new Vector3(1f, 1f, 1f);
            swit.transform.position = new Vector3(-14.7f, 0.845f, 7.055f);
            swit.transform.eulerAngles = new Vector3(0f, 180f, 180f);
            swit.GetComponent<MeshRenderer>().material.color = new Color(0.8f, 0.8f, 0.8f);
            
            //button
            butt = LoadAssets.LoadOBJ(this, "button.obj", true, false);
            // Parenting makes the button's local position and tilt relative to the frame, so
            // moving the frame carries the button with it.
            butt.transform.parent = swit.transform;
            butt.transform.localScale = new Vector3(1f, 1f, 1f);
            butt.transform.localPosition = new Vector3(0.001f, 0f, 0.005f);
            butt.transform.localEulerAngles = new Vector3(350f, 0f, 0f);
            butt.GetComponent<MeshRenderer>().material.color = new Color(0.85f, 0.85f, 0.85f);
        }
        
        public override void Update()
        {
            if (Input.GetKeyDown(KeyCode.Mouse0) && state == 0)
            {
                RaycastHit hit = new RaycastHit();
                // Rays reach at most 10 units; on a miss the hit collider is null and the next
                // line returns.
                Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10);
                if (hit.collider == null) return;

                // The button is matched by object name, not by reference.
                if (hit.collider.transform.gameObject.name == butt.transform.gameObject.name && floor.transform.position.z == 3.06f)
                {
                    state = 1;
                    return;
                }

                if (hit.collider.transform.gameObject.name == butt.transform.gameObject.name && floor.transform.position.z == -1.95f)
                {
                    // Lifts the panel from y -0.72 back to -0.59 so that the closing slide runs
                    // only along z.
                    floor.transform.position = new Vector3(-16.53f, -0.59f, -1.95f);
                    state = 2;
                    return;
                }
                
                return;
            }

            if (state == 1)
            {
                butt.transform.localEulerAngles = new Vector3(10f, 0f, 0f);
                // At 1.5 units per second, the 5.01-unit trip from z 3.06 to -1.95 takes about 3.3
                // seconds.
                floor.transform.position = Vector3.MoveTowards(floor.transform.position, new Vector3(-16.53f, -0.59f, -1.95f), Time.deltaTime * 1.5f);
                if (floor.transform.position.z == -1.95f)
                {
                    // Once open, the panel drops 0.13 to y -0.72.
                    floor.transform.position = new Vector3(-16.53f, -0.72f, -1.95f);
                    state = 0;
                }
            }
            if (state == 2)
            {
                butt.transform.localEulerAngles = new Vector3(350f, 0f, 0f);
                floor.transform.position = Vector3.MoveTowards(floor.transform.position, new Vector3(-16.53f, -0.59f, 3.06f), Time.deltaTime * 1.5f);
                if (floor.transform.position.z == 3.06f)
                {
                    state = 0;
                }
            }
            return;
        }
    }
}
