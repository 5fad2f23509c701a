/*
 * Shows a text panel of root statistics for the cube item being aimed at, filled in when the
 * CubeItemAim event arrives. Items without a CubeItemFriendStatistic component leave the panel
 * unchanged.
 */
using UnityEngine;
using Caltevex;
using Caltevex.Com.Agent;
using UnityEngine.UI;

public class UIPage_3D_TargetHelper : MonoBehaviour 
{
	public UILabel labelGroupDesc;
	
	UIWindow window;	
	float timer;
	
	void Awake() 
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;

		timer = 0f;
		
		labelGroupDesc.gameObject.SetActive(false);
		
		EventDispatcher.Add( EventName.CubeItemAim, CubeItemAim );
	}		
	
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta   = Vector2.zero;		
		window.IsOpen(true, args);		

	}
	public void Hide(object[] args)
	{
		window.IsOpen(false, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
	}
	void Remove()
	{
		Destroy(gameObject);
	}
	
	void CubeItemAim(object[] args)
	{		
		CubeItem item = (CubeItem)args[0];
		
		CubeItemFriendStatistic cubeStat = item.GetComponent<CubeItemFriendStatistic>();
		if(cubeStat == null) return;
		
		labelGroupDesc.gameObject.SetActive(true);
		
		int i=0;
		
		string coeffs = string.Empty;		
		// Each root after the first adds two lines. The first line is its info lemma and
		// coefficient, or a dash line when the coefficient is not positive; the second is its
		// lemma with the shared weight. With three roots, the second and third each add such a
		// pair, joined by a newline.
		foreach(DC_UserTargetRootInfo r in cubeStat.inner_root_info.rootInfo)
		{
			if(i > 0) //  пропускаем первый корень он равен текущей цели
			{
				if(i > 1) coeffs += "\n";
				if(r.coeff > 0)
				{
					coeffs += r.infoLemma + " " + r.coeff + "%";
				}
				else
				{
					coeffs += "       -       ";
				}				
				coeffs = coeffs + "\n" +  r.lemma + " " + cubeStat.inner_root_info.weight + "%";			
			}
			i++;
		}
		labelGroupDesc.text = coeffs;
	}	
	
	void Update()
	{
		if(timer == 0) return;
		
		timer -= Time.deltaTime;
		
		if(timer <= 0)
		{
			timer = 0;
			
			labelGroupDesc.gameObject.SetActive(true);
		}
	}
}
