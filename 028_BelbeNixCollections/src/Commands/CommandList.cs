using System;
using System.Collections;

namespace BelbeNix.Collections.Commands
{
	/// <summary>
	/// Keeps a linear undo/redo history. Entries before redoIndex can be undone, and entries from
	/// redoIndex on can be redone.
	/// </summary>
	public class CommandList : IDisposable
	{
		public CommandList()
		{
			history = new ArrayList();
			redoIndex = 0;
		}

		public void Dispose()
		{
			Clear();
		}

		public int UndoCount
		{
			get	{return redoIndex;}
		}

		public int RedoCount
		{
			get	{return history.Count - redoIndex;}
		}

		public bool CanUndo
		{
			get	{return (redoIndex > 0);}
		}

		public bool CanRedo
		{
			get	{return redoIndex < history.Count;}
		}

		/// <summary>
		/// Allows the command to have a chance to process the data
		/// then stores it in history so that it can be undone later
		/// </summary>
		/// <param name="command">ICommand to use</param>
		public void Run(ICommand command)
		{
			if (!command.CanUndo)
			{	// if we can't be undone, then just clear our history since it won't be valid
				command.Apply();
				Clear();
				return;
			}
			
			// A new command first discards and disposes the redo tail, so the history stays a
			// single line.
			ClearRedoList();
			command.Apply();
			history.Add(command);
			redoIndex++;
		}

		private void ClearRedoList()
		{	// remove all the redos from the list and dispose of them if possible
			// Removes entries from the end until Count equals redoIndex, and disposes each dropped
			// command that is disposable.
			while (CanRedo)
			{
				object cmd = history[history.Count - 1];
				if (cmd is IDisposable)
					((IDisposable)cmd).Dispose();
				history.RemoveAt(history.Count - 1);
			}
		}

		public void Undo()
		{
			if (!CanUndo) return;
			// get the last command applied to the manager
			redoIndex--;
			// redoIndex is decremented first, so it now points at the command being undone, which
			// becomes the first redo entry.
			ICommand cmd = (ICommand)history[redoIndex];
			cmd.Undo();
			// if we can't redo it, then clear the list of redo's since this command is pointless
			if (!cmd.CanRedo)
			{
				// After the decrement this command sits at redoIndex, so clearing the redo tail
				// drops it along with everything after it.
				ClearRedoList();
			}
		}

		public void Redo()
		{
			if (!CanRedo) return;
			// try to redo the command
			ICommand cmd = (ICommand)history[redoIndex];
			// This replays a command that was undone; the command's CanRedo was already checked
			// when it was undone.
			cmd.Apply();
			redoIndex++;
		}

		public string UndoName()
		{
			if (CanUndo)
				return ((ICommand)history[redoIndex - 1]).Name;
			else return null;
		}

		public string RedoName()
		{
			if (CanRedo)
				return ((ICommand)history[redoIndex]).Name;
			else
				return null;
		}

		public void Clear()
		{
			foreach (ICommand cmd in history)
			{
				if (cmd is IDisposable)
					((IDisposable)cmd).Dispose();
			}
			history.Clear();
			redoIndex = 0;
		}

		#region Instance Variables
		/// <summary>
		/// Points to where we can add our next redo item
		/// all commands from the beginning to the index are
		/// able to be undone and all commands after the index
		/// are able to be redone.
		/// </summary>
		private IList history;
		private int redoIndex;
		#endregion
	}
}
