namespace BelbeNix.Collections.Commands
{
	/// <summary>
	/// Interface for commands, follows the Command OO Pattern,
	/// But encapsulates a usage pattern that allows us to undo/redo commands
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// CommandList calls Apply both to run a command and to redo it.
		/// </summary>
		void Apply();
		void Undo();
		bool CanUndo
		{
			get;
		}
		bool CanRedo
		{
			get;
		}
		string Name
		{
			get;
		}
	}
}
