/*
 * Drives collecting a customer's bonus as a state machine whose nested state classes share the
 * outer SeqBonus as context. It freezes the customer and ignores input, then checks action points
 * against the customer's cost and offers an item-use dialog when they fall short. Next it sends a
 * RESTAURANT_BONUS request and shows the bonus result. Finally it runs the idol-assistant and
 * quest check sub-sequences and restores input at END. The server response reaches later states
 * through m_restaurant_res. If the constructor's checks fail, no machine is built and Update
 * finishes at once.
 */
using NetCore;
using Quest;
using System;
using IxtaVel;

namespace Restaurant
{
  internal class SeqBonus : Sequence
  {
    private enum CMD
    {
      NONE,
      NEXT,
      RETRY,
      ERROR,
      QUIT,
    }

    private enum STATE
    {
      INIT,
      CHECK_ENERGY,
      SHORTAGE_ENERGY,
      REQUEST_GET_BONUS,
      RESULT_BONUS,
      CHECK_IDOL_ASSISTANT,
      CHECK_QUEST,
      END,
    }

    private StateMachine<STATE, CMD> m_sm;
    private CustomerBase m_customer;
    private ResNotifyRestaurantEvent m_restaurant_res;

    /// <summary>
    /// Every state here derives from this base. m_context is the owning SeqBonus, which gives
    /// access to its customer, response and services, and m_sub_seq holds a sub-sequence that Idle
    /// polls.
    /// </summary>
    private class StateBase<Type> : StateMachine<STATE, CMD>.StateBase
    {
      protected Type m_context;
      protected Sequence m_sub_seq;

      public StateBase (STATE s, Type context) : base (s) { m_context = context; }
    }

    /// <summary>
    /// Builds the machine only when customer is non-null, has eaten, and its info has both bonus
    /// and pop_icon set. Otherwise m_sm stays null and the sequence does nothing.
    /// </summary>
    public SeqBonus (CustomerBase customer)
    {
      m_customer = customer;
      m_restaurant_res = null;
      if (customer == null)
      {
        DebugUtil.LogError ("SeqBonus: customer is null.");
      }
      else
      {
        if (!customer.IsAte)
        {
          DebugUtil.LogError ("SeqBonus: customer yet eaten.");
        }
        else
        {
          CustomerInfo customerInfo = customer.CustomerInfo;
          if (!customerInfo.bonus || !customerInfo.pop_icon)
          {
            DebugUtil.LogError ("SeqBonus: customer doesn't have bonus.");
          }
          else
          {
            m_sm = new StateMachine<STATE, CMD>();
            m_sm.AddState (new StateInit (this));
            m_sm.AddState (new StateCheckEnergy (this));
            m_sm.AddState (new StateShortageEnergy (this));
            m_sm.AddState (new StateRequestGetBonus (this));
            m_sm.AddState (new StateResultBonus (this));
            m_sm.AddState (new StateCheckQuest (this));
            m_sm.AddState (new StateCheckIdolAssistant (this));
            m_sm.AddState (new StateEnd (this));
            // On the main path, states run in this order: INIT, CHECK_ENERGY, REQUEST_GET_BONUS,
            // RESULT_BONUS, CHECK_IDOL_ASSISTANT, CHECK_QUEST, END. A shortage found by the energy
            // check or reported as an HP error by the server leads to SHORTAGE_ENERGY, which
            // either retries the check or quits to END.
            m_sm.SetTransition (STATE.INIT, CMD.NEXT, STATE.CHECK_ENERGY, (Action) null);
            m_sm.SetTransition (STATE.CHECK_ENERGY, CMD.NEXT, STATE.REQUEST_GET_BONUS, (Action) null);
            m_sm.SetTransition (STATE.CHECK_ENERGY, CMD.ERROR, STATE.SHORTAGE_ENERGY, (Action) null);
            m_sm.SetTransition (STATE.SHORTAGE_ENERGY, CMD.RETRY, STATE.CHECK_ENERGY, (Action) null);
            m_sm.SetTransition (STATE.SHORTAGE_ENERGY, CMD.QUIT, STATE.END, (Action) null);
            m_sm.SetTransition (STATE.REQUEST_GET_BONUS, CMD.NEXT, STATE.RESULT_BONUS, (Action) null);
            m_sm.SetTransition (STATE.REQUEST_GET_BONUS, CMD.ERROR, STATE.SHORTAGE_ENERGY, (Action) null);
            m_sm.SetTransition (STATE.REQUEST_GET_BONUS, CMD.QUIT, STATE.END, (Action) null);
            m_sm.SetTransition (STATE.RESULT_BONUS, CMD.NEXT, STATE.CHECK_IDOL_ASSISTANT, (Action) null);
            m_sm.SetTransition (STATE.CHECK_IDOL_ASSISTANT, CMD.NEXT, STATE.CHECK_QUEST, (Action) null);
            m_sm.SetTransition (STATE.CHECK_QUEST, CMD.NEXT, STATE.END, (Action) null);
            m_sm.Start (STATE.INIT);
          }
        }
      }
    }

    public override bool Update()
    {
      // With no machine built, Update reports finished straight away.
      if (m_sm == null)
        return true;
      else
      {
        m_sm.Update();
        return m_sm.Current == STATE.END;
      }
    }

    private class StateInit : StateBase<SeqBonus>
    {
      public StateInit (SeqBonus context) : base (STATE.INIT, context) { }

      public override void Entry()
      {
        // Freezes the customer and ignores input for the whole sequence. StateEnd later re-enables
        // input and activates the customer.
        m_context.m_customer.Freeze();
        RestaurantManager.Instance.DisregardInput();
        MoveNext (CMD.NEXT);
      }
    }

    private class StateCheckEnergy : StateBase<SeqBonus>
    {
      /// <summary>
      /// The counter persists across re-entries of this state object. The touch sound therefore
      /// plays only when the very first check passes, and a pass after any shortage stays silent.
      /// </summary>
      private int loop_count;

      public StateCheckEnergy (SeqBonus context) : base (STATE.CHECK_ENERGY, context) { }

      public override void Entry()
      {
        // With ActionPoint 3 and a cost of 5, the state moves to SHORTAGE_ENERGY. With ActionPoint
        // 5, it proceeds to the request.
        if (RestaurantWork.Instance.ActionPoint < m_context.m_customer.CustomerInfo.cost)
        {
          ++loop_count;
          MoveNext (CMD.ERROR);
        }
        else
        {
          if (loop_count == 0)
          {
            ++loop_count;
            m_context.sound.PlaySe ("SE_SYS_TOUCH");
          }
          MoveNext (CMD.NEXT);
        }
      }
    }

    private class StateShortageEnergy : StateBase<SeqBonus>
    {
      public StateShortageEnergy (SeqBonus context) : base (STATE.SHORTAGE_ENERGY, context) { }

      public override void Entry()
      {
        CustomerInfo info = m_context.m_customer.CustomerInfo;
        m_context.sound.PlaySe ("SE_SYS_NG");
        string text = TextResource.GetText (2162692u);
        // The warning text is formatted with the customer's cost as its first argument.
        string s = string.Format (text, info.cost);
        m_context.uiController.ShowDialogYesNo (global::Dialog.TYPE.BUTLER_WARN, s, new UIHandler (DialogHandlerShortOfEnergy));
      }

      /// <summary>
      /// Yes starts a SeqUsingItem that Idle polls, and RETRY then re-runs the energy check. No
      /// quits to END. Any other event is ignored.
      /// </summary>
      private void DialogHandlerShortOfEnergy (object sender, UI_EVENT ui_event, object arg)
      {
        switch (ui_event)
        {
          case UI_EVENT.TAP_YES:
            m_sub_seq = new SeqUsingItem (true);
            break;
          case UI_EVENT.TAP_NO:
            MoveNext (CMD.QUIT);
            break;
        }
      }

      public override void Idle()
      {
        if (m_sub_seq == null || !m_sub_seq.Update())
          return;
        m_sub_seq = null;
        MoveNext (CMD.RETRY);
      }
    }

    private class StateRequestGetBonus : StateBase<SeqBonus>
    {
      /// <summary>
      /// Holds the command chosen by ErrorHandler. NONE means the request finished without a
      /// handled error.
      /// </summary>
      private CMD m_command;

      public StateRequestGetBonus (SeqBonus context) : base (STATE.REQUEST_GET_BONUS, context) { }

      public override void Entry()
      {
        // Reset on each entry, because this state is re-entered after an energy retry and must not
        // reuse an old command or response.
        m_command = CMD.NONE;
        m_context.m_restaurant_res = null;
        RequestData newRequest = new RequestData (RequestData.TYPE.RESTAURANT_BONUS);
        newRequest.SetCallback (new ReqNotifyRestaurantEvent.CompCbFunc (BonusCbFunc));
        newRequest.Reboot = true;
        m_context.floorMaster.AddStoredRequest (newRequest);
        m_sub_seq = new SeqRequesting (newRequest, new Func<uint, bool> (ErrorHandler));
      }

      private void BonusCbFunc (uint error, ResNotifyRestaurantEvent res)
      {
        if (error == 0)
        {
          m_context.m_restaurant_res = res;
        }
        else
        {
          m_context.m_restaurant_res = null;
          m_context.floorMaster.ClearStoredRequesetParam();
        }
      }

      private bool ErrorHandler (uint error)
      {
        // HP-zero and HP-less errors return true and route to SHORTAGE_ENERGY through ERROR. Any
        // other error returns false, and QUIT ends the sequence.
        switch ((HTTP_ERROR)(int)error)
        {
          case HTTP_ERROR.ERROR_USER_HP_ZERO:
          case HTTP_ERROR.ERROR_USER_HP_LESS:
            m_command = CMD.ERROR;
            return true;
          default:
            m_command = CMD.QUIT;
            return false;
        }
      }

      public override void Idle()
      {
        if (m_sub_seq == null || !m_sub_seq.Update())
          return;
        m_sub_seq = null;
        // A command recorded by ErrorHandler takes precedence over any response.
        if (m_command != CMD.NONE)
        {
          MoveNext (m_command);
        }
        else
        {
          // A successful response updates the work data before RESULT_BONUS. A missing response is
          // only logged, and the sequence still moves on.
          if (m_context.m_restaurant_res != null)
          {
            int num = m_context.floorMaster.UpdateWorkFromRes (m_context.m_restaurant_res, false, null);
            if (num != 0)
              DebugUtil.LogError ("SeqBonus: get anything by bonus?");
          }
          else
            DebugUtil.LogError ("SeqBonus: response is null.");
          MoveNext (CMD.NEXT);
        }
      }
    }

    private class StateResultBonus : StateBase<SeqBonus>
    {
      public StateResultBonus (SeqBonus context) : base (STATE.RESULT_BONUS, context) { }

      public override void Entry()
      {
        ResNotifyRestaurantEvent notifyRestaurantEvent = m_context.m_restaurant_res;
        string message = null;
        string seName = null;
        // Each bonus type picks a message and a sound effect. Fever also refreshes the fever
        // effect and calls HurryUp when a CharacterGenerator exists. Item puts the item's name
        // into the message, or an empty string if the item is unknown, and resets the gift box
        // update time to 0. Other types leave both message and sound null.
        switch (notifyRestaurantEvent.bonus_type)
        {
          case NPC_BONUS_TYPE.NPC_BONUS_NONE:
            DebugUtil.Log ("Bonus None");
            message = TextResource.GetText (2097224u);
            seName = "SE_SYS_DW_OPNE";
            break;
          case NPC_BONUS_TYPE.NPC_BONUS_REVIVE:
            DebugUtil.Log ("Bonus Revive " + notifyRestaurantEvent.bonus_param);
            message = TextResource.GetText (2097223u);
            seName = "SE_JIN_KAIFUKU";
            break;
          case NPC_BONUS_TYPE.NPC_BONUS_FEVER:
            DebugUtil.Log ("Bonus Fever " + notifyRestaurantEvent.bonus_param);
            message = TextResource.GetText (2097222u);
            seName = "SE_JIN_FIBER";
            m_context.floorMaster.UpdateFeverEffect();
            if (CharacterGenerator.Instance != null)
            {
              CharacterGenerator.Instance.HurryUp();
            }
            break;
          case NPC_BONUS_TYPE.NPC_BONUS_ITEM:
            DebugUtil.Log ("Get Item " + notifyRestaurantEvent.bonus_param);
            message = TextResource.GetText (2097182u);
            global::Item.ItemInfo itemInfo = ItemWork.GetItemInfo ((uint)notifyRestaurantEvent.bonus_param);
            string empty = string.Empty;
            if (itemInfo != null)
              empty = itemInfo.name;
            message = string.Format (message, empty);
            seName = "SE_SYS_KAGU_GET";
            RestaurantManager.Instance.Menus.LastUpdateTimeOfGiftBox = 0.0f;
            break;
        }
        // The bonus is consumed whatever its type: the bonus flag is cleared, the pop icon is
        // destroyed and the customer is activated.
        CustomerBase customer = m_context.m_customer;
        CustomerInfo customerInfo = customer.CustomerInfo;
        customerInfo.bonus = false;
        customer.DestroyPop();
        customer.Activate();
        if (seName != null)
          m_context.sound.PlaySe (seName);
        // With a message, the state waits for the OK dialog's CLOSE event before advancing.
        // Without one, it advances at once.
        if (message != null)
          m_context.uiController.ShowDialogOK (global::Dialog.TYPE.NORMAL, message,
            new UIHandler ((sender, ui_event, arg) =>
            {
              if (ui_event != UI_EVENT.CLOSE)
                return;
              MoveNext (CMD.NEXT);
            }));
        else
          MoveNext (CMD.NEXT);
      }
    }

    private class StateCheckIdolAssistant : StateBase<SeqBonus>
    {
      public StateCheckIdolAssistant (SeqBonus context) : base (STATE.CHECK_IDOL_ASSISTANT, context) { }

      public override void Entry()
      {
        // Idle polls this sub-sequence and moves on to the quest check once it reports done.
        m_sub_seq = new SeqCheckingIdolAssistant();
      }

      public override void Idle()
      {
        if (m_sub_seq == null || !m_sub_seq.Update())
          return;
        m_sub_seq = null;
        MoveNext (CMD.NEXT);
      }
    }

    private class StateCheckQuest : StateBase<SeqBonus>
    {
      public StateCheckQuest (SeqBonus context) : base (STATE.CHECK_QUEST, context) { }

      public override void Entry()
      {
        // Idle polls this sub-sequence and moves on to END once it reports done.
        m_sub_seq = new SeqCheckingQuest();
      }

      public override void Idle()
      {
        if (m_sub_seq == null || !m_sub_seq.Update())
          return;
        m_sub_seq = null;
        MoveNext (CMD.NEXT);
      }
    }

    private class StateEnd : StateBase<SeqBonus>
    {
      public StateEnd (SeqBonus context) : base (STATE.END, context) { }

      public override void Entry()
      {
        // Success and both QUIT transitions all end here, so input and the customer are restored
        // on every path of the machine.
        RestaurantManager.Instance.RegardInput( true );
        m_context.m_customer.Activate();
      }
    }
  }
}
