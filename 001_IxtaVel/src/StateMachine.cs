/*
 * A generic state machine keyed by state S and command T. States are declared fluently with In,
 * On, GoTo and Exec, or added as StateBase subclasses. MoveNext runs a command's transition
 * actions at once and queues the target state. Update then runs the current state's exit, switches
 * states, and runs the new state's entry, and only after that its idle action; coroutine-style
 * entry and exit advance one step per Update call. Start must be called before the first Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

class StateMachine<S, T>
{
	internal class State
	{
		/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - -  <public>  */
		public S Type { get; private set; }

		// 初期化されているフラグ
		public bool initialized = false;
	
		/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - <private, internal> */
		private Dictionary<T, Transition> m_transitions = new Dictionary<T, Transition>();
		private T	m_cur_cmd;
		
		internal Dictionary<T, Transition> Transitions { get { return m_transitions; } }
		
		/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -  <method>  */
		public State( S s ) {
			this.Type = s;
		}

		/// <summary>
		/// Creates the transition for cmd if needed and makes it the one that later GoTo and Exec
		/// calls modify, so those calls must follow an On.
		/// </summary>
		public State On( T cmd ) {
			if ( !m_transitions.ContainsKey( cmd ) )
				m_transitions.Add( cmd, new Transition() );
			m_cur_cmd = cmd;
	
			return this;
		}

		public State GoTo( S s ) {
			m_transitions[ m_cur_cmd ].next = s;
			return this;
		}

		public State Exec( System.Action exec ) {
			m_transitions[ m_cur_cmd ].Add( exec );
			return this;
		}

		private event System.Action m_exec_entry = delegate(){};
		private event System.Action m_exec_exit  = delegate(){};
		private event System.Action m_exec_idle  = delegate(){};

		private System.Func<IEnumerator> m_exec_itr_entry = null;
		private System.Func<IEnumerator> m_exec_itr_exit  = null;
		
		private IEnumerator m_coroutine_entry;
		private IEnumerator m_coroutine_exit;
		
		public State ExecEntry( System.Action exec ) {
			m_exec_entry = exec;
			m_exec_itr_entry = null;
			return this;
		}

		/// <summary>
		/// A coroutine entry replaces the plain entry, which becomes a no-op; ExecEntry in turn
		/// clears the coroutine factory.
		/// </summary>
		public State ExecEntryCoroutine( System.Func<IEnumerator> exec ) {
			m_exec_itr_entry = exec;
			m_exec_entry     = delegate(){};
			return this;
		}

		public State ExecExit( System.Action exec ) {
			m_exec_exit = exec;
			m_coroutine_exit = null;
			return this;
		}

		public State ExecExitCoroutine( System.Func<IEnumerator> exec ) {
			m_exec_itr_exit = exec;
			m_exec_exit     = delegate(){};
			return this;
		}

		public State ExecIdle( System.Action exec ) {
			m_exec_idle = exec;
			return this;
		}
	
		/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - <internal> */
		internal bool CallEntry()
		{
			// Each call advances the iterator one step and returns true only once it is exhausted;
			// the iterator is then dropped, so the next entry builds a fresh one from the factory.
			if ( m_exec_itr_entry != null )
			{
				if ( m_coroutine_entry == null )
				{
					m_coroutine_entry = m_exec_itr_entry();
				}
				
				bool next = m_coroutine_entry.MoveNext();
				if ( !next )
				{
					m_coroutine_entry = null;
				}
				
				return !next;
			}
			else
			{
				m_exec_entry();
				return true;
			}
		}

		internal bool CallExit()
		{
			if ( m_exec_itr_exit != null )
			{
				if ( m_coroutine_exit == null )
				{
					m_coroutine_exit = m_exec_itr_exit();
				}
				
				bool next = m_coroutine_exit.MoveNext();
				if ( !next )
				{
					m_coroutine_exit = null;
				}
				
				return !next;
			}
			else
			{
				m_exec_exit();
				return true;
			}
		}

		internal void Update() {
			m_exec_idle();
		}

		/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -  <class>  */
		// 遷移情報クラス
		internal class Transition
		{
			/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - -  <public>  */
			public S next;

			/// <summary>
			/// Starting with an empty delegate lets Call run even when no action was added; Add
			/// with null leaves the event unchanged.
			/// </summary>
			public event System.Action exec = delegate(){};

			/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -  <method>  */
			public Transition() {}
			
			public void Call() {
				exec();
			}
			
			public void Add( System.Action exec ) {
				this.exec += exec;
			}
		}
	}

	public class StateBase : State
	{
		StateMachine<S, T> m_stateMachine;

		public StateBase(S s)
		:base(s)
		{
			this.ExecEntry( Entry );
			this.ExecExit( Exit );
			this.ExecIdle( Idle );
		}
		virtual public void Entry() {}
		virtual public void Exit() {}
		virtual public void Idle() {}

		/// <summary>
		/// Works only after AddState has set the machine.
		/// </summary>
		protected void MoveNext( T cmd )
		{
			m_stateMachine.MoveNext( cmd );
		}

		internal void Set(StateMachine<S, T> sm)
		{
			m_stateMachine = sm;
		}
	}

	/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - -  <private>  */
	private State m_current;
	private State m_next;
	private Dictionary<S, State> m_states = new Dictionary<S, State>();

	/* - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -  <public>  */
	public State In( S s )
	{
		if ( !m_states.ContainsKey(s) )
			m_states.Add( s, new State(s) );
		
		return m_states[ s ];
	}

	public void AddState( StateBase state )
	{
		// A second state with the same Type is ignored and is not bound to this machine.
		if ( !m_states.ContainsKey(state.Type) )
		{
			state.Set( this );
			m_states.Add( state.Type, state );
		}
	}

	public bool IsInTransition{ get; set; }

	public void MoveNext( T cmd )
	{
		// The command must have a transition from the current state, or the dictionary lookup
		// throws. Transition actions run here, before the current state's exit; a transition back
		// to the same state still reruns exit and entry, because initialized is cleared.
		State.Transition trn = m_current.Transitions[ cmd ];
		trn.Call();
		m_next = m_states[ trn.next ];
		m_next.initialized = false;
		IsInTransition = true;
	}

	public void SetTransition( S from, T cmd, S to, System.Action exec = null ) {
		State.Transition trn;
		trn = new State.Transition{ next = to };
		trn.Add( exec );
		// Transitions.Add throws if cmd already has a transition from this state, and from must
		// already exist in m_states.
		m_states[ from ].Transitions.Add( cmd, trn );
	}

	public void Start( S s )
	{
		m_current = m_states[s];
	}

	public void Update()
	{
		if( m_next != null )
		{
			// The switch stays pending until exit reports completion; until then the frame ends
			// without entry or idle.
			bool exit_fin = m_current.CallExit();
			
			if ( exit_fin )
			{
				m_current = m_next;
				m_next = null;
			}
			else
			{
				return;
			}
		}
		
		if( !m_current.initialized )
		{
			bool entry_fin = m_current.CallEntry();
			
			if ( entry_fin )
			{
				m_current.initialized = true;
				IsInTransition = false;
			}
			return;
		}
		m_current.Update();
	}

	public S Current {
		get {
			return m_current != null ? m_current.Type : default(S);
		}
	}
}
