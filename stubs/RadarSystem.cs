// Stands in for the radar display on the player tank, which the game only switches on and off.
using UnityEngine;

public class RadarSystem : MonoBehaviour { }
