/*
 * Names the action to take on a component, or Unknown when none is set.
 */
namespace Zalleren.CustomAction;
public enum ComponentToDo
{
	Unknown,
	Install,
	Uninstall,
	Reinstall
}
