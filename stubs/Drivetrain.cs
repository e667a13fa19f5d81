// Stand-in for the game's Drivetrain component: the values that the mods read.
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
    public int gear;
    public float rpm;
    public float differentialSpeed;
    public float powerMultiplier = 1f;
    public float engineFrictionFactor;
}
