using Microsoft.Deployment.WindowsInstaller;

namespace Zalleren.CustomAction {

	/// <summary>
	/// Used to do Microsofts J-O-B.
	/// </summary>
	public static class Wrapper {

		/// <summary>
		/// Retrieve the to-do task, i.e. if we are to install, uninstall or reinstall a feature.
		/// </summary>
		/// <param name="session">Current installation.</param>
		/// <param name="componentId">The component in question.</param>
		/// <returns>ToDo of the installation thread.</returns>
		public static ComponentToDo GetComponentToDo(Session session, string componentId) {
			if (session == null) {
				throw new System.ArgumentNullException ("session", "Invalid session parameter");
			}

			// A component id missing from the package gives Unknown, so callers skip it instead of
			// failing on the indexer.
			if (!session.Components.Contains (componentId)) {
				return ComponentToDo.Unknown;
			}

			ComponentInfo component = session.Components [componentId];

			ComponentToDo todo;
			// Reinstall is tested first because IsInstalling also holds when an installed
			// component is requested Local or Source. With install tested first, Reinstall would
			// never be returned.
			if (Wrapper.IsReInstalling (component.CurrentState, component.RequestState)) {
				todo = ComponentToDo.Reinstall;
			} else if (Wrapper.IsUninstalling (component.CurrentState, component.RequestState)) {
				todo = ComponentToDo.Uninstall;
			} else if (Wrapper.IsInstalling (component.CurrentState, component.RequestState)) {
				todo = ComponentToDo.Install;
			} else {
				todo = ComponentToDo.Unknown;
			}
			session.Log ("GetComponentToDo:  CurrentState {0}, RequestState {1} - ToDo {2}", component.CurrentState.ToString (), component.RequestState.ToString (), todo.ToString ());

			return todo;
		}

		/// <summary>
		/// Are we installing new software?
		/// </summary>
		/// <param name="isInstalled">Current install state.</param>
		/// <param name="isAction">Next install state.</param>
		/// <returns>True if we are installing, false otherwise.</returns>
		private static bool IsInstalling(InstallState isInstalled, InstallState isAction) {
			// A Default request counts as an install only when the component is already Local or
			// Source. Default on an absent component is not an install.
			return InstallState.Source == isAction || InstallState.Local == isAction || (InstallState.Default == isAction && (InstallState.Source == isInstalled || InstallState.Local == isInstalled));
		}

		/// <summary>
		/// Are we changing an installed software?
		/// </summary>
		/// <param name="isInstalled">Current install state.</param>
		/// <param name="isAction">Next install state.</param>
		/// <returns>True if we are changing, false otherwise.</returns>
		private static bool IsReInstalling(InstallState isInstalled, InstallState isAction) {
			return ((InstallState.Source == isAction || InstallState.Local == isAction || InstallState.Default == isAction) && (InstallState.Source == isInstalled || InstallState.Local == isInstalled));
		}

		/// <summary>
		/// Are we uninstalling?
		/// </summary>
		/// <param name="isInstalled">Current install state.</param>
		/// <param name="isAction">Next install state.</param>
		/// <returns>True if we are uninstalling, false otherwise.</returns>
		private static bool IsUninstalling(InstallState isInstalled, InstallState isAction) {
			// Only a component that is currently Local or Source can be uninstalled. An Absent
			// request on an absent component falls through to Unknown.
			return ((InstallState.Removed == isAction || InstallState.Absent == isAction) && (InstallState.Source == isInstalled || InstallState.Local == isInstalled));
		}


	}

}
