/*
 * Plain UIComponent with empty hooks that never calls Init itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltevex
{	
    public class UIPanel : UIComponent
    {			
        void Awake()
        {			
		}

        void Redraw()
		{			
		}

		void Update()
		{			
		}
	}
}
