/*
 * A single row of the statistics list. SetData overloads fill the labels from either a
 * DC_UserStatisticItem or a DC_RootTableShortInfo and attach event_trigger callbacks that send the
 * row's root label. Select and deselect show and hide a description page and the pie chart
 * highlight, while toggling on and off selects and deselects the node on the line graph. When a
 * CustomAccordeonItem is on the same object, the toggle button opens it; opening grows the row to
 * fit its description and closing shrinks it back to height 50.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Caltevex;

public class UIPage_StatisticItem : MonoBehaviour
{   
	public UILabel labelID;
	public UILabel labelNodes;
	public UILabel labelCount;
	public UILabel labelPerc;
	public UILabel labelDescription;
    public CanvasGroup bg;

	public DC_UserStatisticItem data;

    private bool is_extend_stats_item = false;

    private string extend_description;

    public CustomEventTrigger event_trigger;

	private CustomToggleButton toggle_button;
	
    public Image color_sample;

    private DC_RootTableShortInfo short_info;

	private CustomAccordeonItem accordeon;

	//---------------------------------------------------------------------------------------------------

	private void Awake()
	{
		// The accordion wiring also needs a CustomToggleButton on the same object; rows without an
		// accordion get no toggle callback.
		if( this.GetComponent<CustomAccordeonItem>() != null )
		{

			accordeon = this.GetComponent<CustomAccordeonItem>();

			accordeon.CallbackInit( OpenItem, CloseItem );

			toggle_button = this.GetComponent<CustomToggleButton>();

			toggle_button.on_select_callback = accordeon.ItemOpen;
		}
	}

	//---------------------------------------------------------------------------------------------------

	private void OpenItem()
	{

		// Sizes the row to the description's height plus 70, and ResizePanel repeats the same
		// sizing 0.1 s later.
		Messenger<string>.Broadcast("show_pie_chart_item_info",this.labelNodes.text);

		this.labelDescription.gameObject.SetActive(true);

		GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x,
		this.labelDescription.GetComponent<RectTransform>().rect.height + 70);

		StartCoroutine(ResizePanel());

	}

	//---------------------------------------------------------------------------------------------------

	private void CloseItem()
	{

		Messenger<string>.Broadcast("hide_pie_chart_item_info",this.labelNodes.text);

		this.labelDescription.gameObject.SetActive(false);

		toggle_button.ToggleOff();

		GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 50);

	}

	//---------------------------------------------------------------------------------------------------

	private IEnumerator ResizePanel()
	{

		yield return new WaitForSeconds( 0.1f );

		GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x,
		this.labelDescription.GetComponent<RectTransform>().rect.height + 70);

	}
	
	//---------------------------------------------------------------------------------------------------

	public void SetData(int index, DC_UserStatisticItem data)
    {
		// The field keeps the value passed in, even null. Only the local copy is replaced by an
		// empty item so the labels can still be filled.
		this.data = data;
		if (data == null) {
			data = new DC_UserStatisticItem();
		}
		
		labelID.text = index.ToString();
        labelNodes.text = data.root;

		if (labelCount != null) {

			labelCount.text = Convert.ToString( data.freq );

		}

		// Truncates the weight toward zero to one decimal: 12.37 becomes (int)123.7 = 123, shown
		// as 12.3.
		float p = (int)(data.weight * 10) / 10f;

		labelPerc.text = p.ToString("0.0") + "%";


        if (event_trigger != null) {

			event_trigger.OnClick = OnSelect;
		}

	}

	/// <summary>
	/// The description is written while its label is active and then hidden, so it appears only
	/// when the row opens or through OnSelect.
	/// </summary>
	public virtual void SetData( int index, DC_RootTableShortInfo data )
    {

		this.is_extend_stats_item = true;

		this.labelID.text = index.ToString();

        this.short_info = data;

		this.labelNodes.text = data.root_link_label;

        this.extend_description = data.description;

        this.labelDescription.gameObject.SetActive(true);

        this.labelDescription.text = extend_description;

        this.labelDescription.gameObject.SetActive(false);

		if (labelPerc != null) {

          // Decimals depend on size: 1 or more gets one (12.34 shows 12.3), between 0 and 1 gets
          // three (0.0456 shows 0.046), and 0 or less gets none.
          if( data.percent >= 1 )
          {

			this.labelPerc.text = data.percent.ToString("0.0")+"%";

          }
          else if( data.percent > 0 )
          { 

            this.labelPerc.text = data.percent.ToString("0.000")+"%";

          }
          else
          {

            this.labelPerc.text = data.percent.ToString("0")+"%";

          }
          
		
          
        }
        

        if( color_sample != null )
        {

            // A black colour is replaced by the colour CaltevexColors looks up by root.
            if( data.color == Color.black )
            {

                this.color_sample.color = CaltevexColors.GetColorByRoot( data.root );

            }
            else
            {
            
				this.color_sample.color = data.color;
			
			}

        }

		if (event_trigger != null) {

			event_trigger.OnSelectMethod = OnSelect;

			event_trigger.OnDeselectMethod = OnDeselect;

		}

	}

    /// <summary>
    /// The line graph variant sets no description or colour. It wires the toggle events and sets
    /// the row's starting toggled state.
    /// </summary>
    public virtual void SetData( int index, DC_RootTableShortInfo data, bool toggled )
    { 

		this.is_extend_stats_item = true;

		this.labelID.text = index.ToString();

		this.labelNodes.text = data.root_link_label;

        if( labelPerc != null ){ 
        
          if( data.percent >= 1 )
          {

			this.labelPerc.text = data.percent.ToString("0.0")+"%";

          }else if( data.percent > 0 )
          { 

            this.labelPerc.text = data.percent.ToString("0.000")+"%";

          }
          else {

            this.labelPerc.text = data.percent.ToString("0")+"%";

          }
          
		
          
        }
        

		if (event_trigger != null) {

			event_trigger.OnToggledOn = OnToggledOn;

			event_trigger.OnToggledOff = OnToggledOff;

			event_trigger.toggled = toggled;

		}

	}

    /// <summary>
    /// The line graph matches nodes by this label text.
    /// </summary>
    public void OnToggledOn()
    {

        EventDispatcher.SendEvent(EventName.SelectLineGraphNode, this.labelNodes.text );

    }

    public void OnToggledOff()
    {

        EventDispatcher.SendEvent(EventName.DeselectLineGraphNode, this.labelNodes.text );

    }

    /// <summary>
    /// extend_description is set only by the two-argument DC_RootTableShortInfo overload.
    /// </summary>
    public void OnSelect()
    {

        EventDispatcher.SendEvent(EventName.PageDescShow,this.labelNodes.text, this.extend_description );

        Messenger<string>.Broadcast("show_pie_chart_item_info",this.labelNodes.text);

    }

    public void OnDeselect()
    {

        EventDispatcher.SendEvent(EventName.PageDescHide );

        Messenger<string>.Broadcast("hide_pie_chart_item_info",this.labelNodes.text);

    }

    public void OnMouseOver()
    {



    }

    public void OnMouseOut()
    {



    }
}
