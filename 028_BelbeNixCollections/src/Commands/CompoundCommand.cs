using System;
using System.Collections;

namespace BelbeNix.Collections.Commands
{
	/// <summary>
	/// Groups several commands into one history entry. It can undo or redo only if every child can.
	/// </summary>
	public class CompoundCommand : ICommand, IDisposable
	{
		public CompoundCommand()
		{
			// create our list of commands
			commands = new ArrayList();
		}
		
		public void Dispose()
		{
			// dispose of all the commands that are disposable
			foreach (ICommand cmd in commands)
			{
				if (cmd is IDisposable)
					((IDisposable)cmd).Dispose();
			}
			commands.Clear();
		}

		public void Add(ICommand command)
		{
			commands.Add(command);
		}

		#region Implementation of ICommand
		public void Apply()
		{
			// play all the commands from start to finish
			for (int i = 0; i < commands.Count; ++i)
				((ICommand)commands[i]).Apply();
		}

		public void Undo()
		{
			// Children are undone in reverse order, so each one sees the state its own Apply left
			// behind.
			for (int i = commands.Count - 1; i >= 0; --i)
				((ICommand)commands[i]).Undo();
		}

		/// <summary>
		/// An empty compound reports true for both CanUndo and CanRedo.
		/// </summary>
		public bool CanUndo
		{
			get	
			{	// all commands must be able to undo
				foreach (ICommand cmd in commands)
				{
					if (!cmd.CanUndo) return false;
				}
				return true;
			}
		}

		public bool CanRedo
		{
			get
			{	// all commands must be able to redo for this to be true
				foreach (ICommand cmd in commands)
				{
					if (!cmd.CanRedo) return false;
				}
				return true;
			}
		}

		private string _name = "Multiple Actions";
		public string Name
		{
			get	{return _name;}
			set {_name = value;	}
		}
		#endregion

		#region Instance Variables
		private IList commands;
		#endregion
	}
}
