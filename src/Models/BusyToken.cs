/*
 * A lock-guarded busy flag: Enter clears IsFree and Exit sets it, and each change is raised as a
 * property notification.
 */
using GalaSoft.MvvmLight;
using System;

namespace NortaRix.Lib.WPF.Models
{
	public class BusyToken: ObservableObject
	{
		private Object m_Lock = new Object();
		private Boolean m_IsFree = true;
		public Boolean IsFree 
		{ 
			get{ lock(m_Lock) { return m_IsFree; }} 
			private set{ Set(ref m_IsFree , value); } 
		}
		public void Enter() { lock (m_Lock) { IsFree = false; } }
		public void Exit()  { lock (m_Lock) { IsFree = true;  } }
	}
}
