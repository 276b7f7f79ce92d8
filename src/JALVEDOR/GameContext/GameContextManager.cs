using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALVEDOR.GameContext
{
	/// <summary>
	/// Game context manager
	/// The game context manager will take care of simplifying the process of switching between different
	/// application contexts.  Application context switches include but are not limited to, transitioning
	/// from the main menu (or menu flow) to actual battle gameplay.
	/// Compared to using the basic Application.LoadLevel, this approach gives us the following benefits:
	/// - A single class to manage transitioning contexts
	/// - Time taken to load from one context to another can be anywhere, minutes if need be, etc.
	/// </summary>
	public class GameContextManager 
	{
		#region Constructors and Initializers
		
		/// <summary>
		/// Also spawns the processor GameObject whose LateUpdate drives this state machine, so the
		/// first Instance access must occur on the main thread.
		/// </summary>
		private GameContextManager()
		{
			contextStack = new Stack<IGameContext>();
			mainState = InternalState.Idle;
			GameContextManagerProcessor.Create();
		}
		
		#endregion
		
		#region Public Properties
		
		public static GameContextManager Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new GameContextManager();	
				}
				return instance;
			}
		}

        /// <summary>
        /// Number of contexts.
        /// </summary>
		public int ContextCount
		{
			get { return contextStack.Count; }	
		}

		/// <summary>
		/// Returns null when the stack is empty or when the top context is not of type ContextType.
		/// </summary>
		public ContextType GetCurrentContext<ContextType>() where ContextType: class
		{
            ContextType aCurrentContext = null;
            if (contextStack != null && contextStack.Count > 0)
            {
                aCurrentContext = contextStack.Peek() as ContextType;
            }
            return aCurrentContext;
		}

		#endregion
		
		#region Public Methods
        /// <summary>
        /// Push context onto the stack
        /// The currently active context (at the top of the stack) is first deactivated, then pContext 
        /// is started.  Finally, pContext is pushed.
        /// </summary>
        /// <param name="pContext">P context.</param>
		public void PushContext(IGameContext pContext)
		{
			lock(lockObj)
			{
				// The busy case is logged and rejected, leaving the in-progress request intact.
				if(mainState != InternalState.Idle)
				{
					Debug.LogException(new Exception("Cannot push context now. GameContextManager is busy!"));
					return;
				}
				
				contextToPush = pContext;
				mainState = InternalState.Pushing;
				pushState = PushState.Begin;
			}
		}

        /// <summary>
        /// Replaces the context at the top of the stack with pContext.
        /// The current context is first finished, then the pContext is started.  Finally, the current
        /// context is removed from the stack and pContext takes its place (or simply pushed onto the stack
        /// if it is empty
        /// </summary>
        /// <param name="pContext">P context.</param>
		public void ReplaceContext(IGameContext pContext)
		{
			lock(lockObj)
			{
				if(mainState != InternalState.Idle)
				{
					Debug.LogException(new Exception("Cannot replace context now. GameContextManager is busy!"));
					return;
				}
				
				contextToPush = pContext;
				mainState = InternalState.Replacing;
				replaceState = ReplaceState.Begin;
			}
		}

        /// <summary>
        /// Pops the context at the top of the stack
        /// The context at the top of the stack is first finished.  Then, the context at the top of the
        /// remaining stack is activated.
        /// </summary>
		public void PopContext()
		{
			
			lock(lockObj)
			{
				if(mainState != InternalState.Idle)
				{
					Debug.LogException(new Exception("Cannot pop context now. GameContextManager is busy!"));
				}
				
				mainState = InternalState.Popping;
				popState = PopState.Begin;
			}
		}
		#endregion
		
		#region Exposed updater
        /// <summary>
        /// Called once per frame from LateUpdate. Each call advances at most one step, so an
        /// operation with a synchronous callback takes at least three frames.
        /// </summary>
        internal void Update()
		{
			lock(lockObj)
			{
				switch(mainState)
				{
				case InternalState.Popping:
					ProcessPop();
					break;
				case InternalState.Pushing:
					ProcessPush();
					break;
				case InternalState.Replacing:
					ProcessReplace();
					break;
				}
			}
		}
		#endregion
		
		#region Private Members
		/// <summary>
		/// Idle is the only state in which a new operation should begin. Every Process* method ends
		/// by returning here.
		/// </summary>
		enum InternalState
		{
			Pushing,
			Popping,
			Replacing,
			Idle
		}
		
		enum PopState
		{
			Begin,
			FinishingCurrentState,
			CurrentStateFinished,
			ActivatingPreviousState,
			PreviousStateActivated,
			End
		}
		
		enum PushState
		{
			Begin,
			DeactivatingPreviousState,
			PreviousStateDeactivated,
			StartingStateToBePushed,
			StateToBePushedStarted,
			End
		}
		
		enum ReplaceState
		{
			Begin,
			FinishingPreviousState,
			PreviousStateFinished,
			StartingStateToBePushed,
			StateToBePushedStarted,
			End
		}
		#endregion
		
		#region Private members of GameContextManager
		static GameContextManager instance = null;
		Stack<IGameContext> contextStack;
		InternalState mainState;
		
		object lockObj = new object();
		PopState popState;
		PushState pushState;
		
		IGameContext contextToPush = null;
		ReplaceState replaceState;
		#endregion
		
		#region Private Methods
		/// <summary>
		/// Processes the pop.
		/// </summary>
		void ProcessPop()
		{
			switch(popState)
			{
			case PopState.Begin:
				if(contextStack.Count <= 0)
				{
					Debug.LogException(new Exception("Cannot pop context. Stack size is 0."));
					popState = PopState.End;
				}
				else
				{
					if(contextStack.Count > 0)
					{
						IGameContext aContext = contextStack.Pop();
						popState = PopState.FinishingCurrentState;
						// The context is popped before it finishes, so during its Finish the stack
						// no longer contains it. Intermediate states wait until the callback sets
						// the next state.
						aContext.Finish((obj) => { popState = PopState.CurrentStateFinished; });
					}
				}
				break;
			case PopState.CurrentStateFinished:
				// Popping the last context leaves an empty stack, and activation is skipped.
				if(contextStack.Count > 0)
				{
					IGameContext aPreviousContext = contextStack.Peek();
				
					popState = PopState.ActivatingPreviousState;
					aPreviousContext.Activate((obj) => { popState = PopState.PreviousStateActivated; });
				}
				else
				{
					popState = PopState.PreviousStateActivated;
				}
				break;
			case PopState.PreviousStateActivated:
				popState = PopState.End;
				mainState = InternalState.Idle;
				break;
			}
		}
		
		void ProcessPush()
		{
			switch(pushState)
			{
			case PushState.Begin:
				if(contextStack.Count > 0)
				{
					IGameContext aContext = contextStack.Peek();
					
					pushState = PushState.DeactivatingPreviousState;
					// Deactivation is skipped when the stack is empty, for example when the first
					// context is pushed.
					aContext.Deactivate((obj) => {
						pushState = PushState.PreviousStateDeactivated;
					});
				}
				else
				{
					pushState = PushState.PreviousStateDeactivated;
				}
				break;
			case PushState.PreviousStateDeactivated:
				pushState = PushState.StartingStateToBePushed;
				contextToPush.Start((obj) => { pushState = PushState.StateToBePushedStarted; });
				break;
			case PushState.StateToBePushedStarted:
				// The new context is pushed only after Start completes, so GetCurrentContext
				// returns the old top while it loads.
				contextStack.Push(contextToPush);
				contextToPush = null;
				pushState = PushState.End;
				mainState = InternalState.Idle;
				break;
			}
		}
		
		void ProcessReplace()
		{
			switch(replaceState)
			{
			case ReplaceState.Begin:
				if(contextStack.Count > 0)
				{
					IGameContext aContext = contextStack.Peek();
					
					replaceState = ReplaceState.FinishingPreviousState;
					// Unlike pop, the old context stays on the stack while it finishes and while
					// the new one starts. It is removed only at the end.
					aContext.Finish((obj) => { replaceState = ReplaceState.PreviousStateFinished; });
				}
				else
				{
					replaceState = ReplaceState.PreviousStateFinished;
				}
				break;
			case ReplaceState.PreviousStateFinished:
				replaceState = ReplaceState.StartingStateToBePushed;
				contextToPush.Start((obj) => { replaceState = ReplaceState.StateToBePushedStarted; });
				break;
			case ReplaceState.StateToBePushedStarted:
				// Guards against an empty stack, in which case replace behaves like a plain push.
				if(contextStack.Count > 0)
				{
					contextStack.Pop();
				}
				
				contextStack.Push(contextToPush);
				contextToPush = null;
				replaceState = ReplaceState.End;
				mainState = InternalState.Idle;
				break;
			}
		}
		
		#endregion
		
		
	}
}
