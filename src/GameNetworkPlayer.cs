/*
 * Empty networked behaviour with no members of its own.
 */
using Mirror;
using UnityEngine;

public class GameNetworkPlayer : NetworkBehaviour
{
}
