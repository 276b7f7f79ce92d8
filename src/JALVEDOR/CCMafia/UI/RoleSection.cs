using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
	public class RoleSection : SlidingWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "Role";

		public UIInput nameInput;
		public UISprite submitButtonSprite;
		public UILabel errorLabel;

		public static void OpenWindow()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[SlidingWindowSceneController.PARAM_SLIDE_START] = SlidePosition.Left;			
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		
		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			base.SetupDialog(parameters, onSetupDone);

			NotificationCenter.Instance.AddListener<byte>("JALVEDOR.NC.Manager.Player.CREATE_ROLE_RESPONSE", new NotifyDelegate<byte>(OnServerRoleResponse));
		}

		/// <summary>
		///  Set Err Message by id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		private void SetErrorMessage(int id)
		{
			errorLabel.text = TextHelper.GetText(id);
		}

		#region Button Methods

		// Validate Name and submit it to the server.
		public void OnConfirmName()
		{
			string name = nameInput.value;
			string ErrorText = string.Empty;

			// Checks run in order: empty, more than 16 characters, first character not a letter,
			// then any character that is neither a letter nor a digit. The first failure is shown
			// and nothing is sent.
			if (name.Length == 0) 
			{
				ErrorText = TextHelper.GetText (152);	// Name can not be empty

				OverScreenText.Push(ErrorText);
				return;
			}
			else if (name.Length > 16) 
			{
				ErrorText = TextHelper.GetText (156);	// Make name under 16 char

				OverScreenText.Push(ErrorText);
				return;
			}
                
			// Char.IsLetter accepts any Unicode letter, not just ASCII.
			if(!Char.IsLetter(name[0]))
			{
				ErrorText = TextHelper.GetText (154);	//must begin with a letter
				
				OverScreenText.Push(ErrorText);
				return;
			}

			for (int i = 0; i < name.Length; i++) 
			{
				if (!Char.IsLetter (name [i]) && !Char.IsNumber (name [i])) 
				{
					ErrorText = TextHelper.GetText (153);	// can't have non-letter

					OverScreenText.Push(ErrorText);
					return;
				}
			}
			
			// Name meets all criteria, submit it to the server
			NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.Player.CREATE_ROLE", name);
		}

		// return whether or not the client received a response from the server and proceeded accordingly
		private void OnServerRoleResponse(byte errorcode)
		{
			// Code 0 closes every dialog, code 1 shows message 155, and any other code shows the
			// same message as the invalid-character check.
			if (errorcode == 0)
			{
				OnClose();
			}
			else if (errorcode == 1)
			{
				SetErrorMessage(155);
			}
			else
			{
				SetErrorMessage(153);
			}
		}
       
		public void OnClose()
		{
			// The listener added in SetupDialog is removed only here, so closing by any other path
			// leaves it registered.
			NotificationCenter.Instance.RemoveListener<byte>("JALVEDOR.NC.Manager.Player.CREATE_ROLE_RESPONSE", new NotifyDelegate<byte>(OnServerRoleResponse));
			WindowManager.Instance.PopAllDialogs();
		}

        #endregion
	}
}
