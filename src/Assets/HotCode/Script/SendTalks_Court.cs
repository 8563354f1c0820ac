/*
 * Adds nothing of its own; all behavior comes from SendTalks_Root.
 */
using UnityEngine;
using KBEngine;

public class SendTalks_Court : SendTalks_Root
{
}
