/*
 * Sends taps on the attached InputField either to the app's keyboard or to the field itself,
 * depending on a static flag set from a stored setting.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using PELVIREX;

namespace Cyrorix
{	
	[RequireComponent (typeof(InputField))]
	public class KeyboardField : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// Shared by all instances, and false until the callback in UseSettings sets it.
		/// </summary>
		public static bool Use = false;
		 
		 public static void UseSettings(){
		 	Settings.CheckVariantYesNo("cyrorixKeyboard",(bool active)=>{
				Use = active;
			});
		 }
		 
		public void OnPointerClick(PointerEventData pointerEventData){
			
			InputField input = GetComponent<InputField>();

			if(Use){
				input.enabled = false;
				MyKeyboard.Create(input.text, (string str)=>{
					input.text = str;
				});
			}else{
				// Re-enabled because an earlier tap, made while Use was on, disabled the field.
				input.enabled = true;
				input.OnPointerClick(pointerEventData);
			}
		}
	}
}
