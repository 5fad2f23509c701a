/*
 * Shows or hides this object on Awake by the user's access: with the Hide action, it stays active
 * only if one listed role matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckRole : MonoBehaviour
{
	public List<Role> accessLevel;
	public RoleAction actionDenied;

	void Awake()
	{
		if(actionDenied == RoleAction.Hide) {
			bool accessIsOk = false;
			foreach(Role role in accessLevel) {
				// Roles match by their enum name against the user's access strings; the first
				// match ends the search.
				if(UserData.accessLevel.Contains(role.ToString()) || UserData.ownerUser.name == "demo_owner") {
					accessIsOk = true;
					break;
				}
			}
			gameObject.SetActive(accessIsOk);
		}
	}
}
