namespace Org.Mentalis.Utilities {
	/// <summary>
	/// Represents all available options that specify how to restart the Operating System.
	/// </summary>
	public enum RestartOptions {
		/// <summary>
		/// Ends all running processes, prompts the user to end remaining processes, shuts down the Operating System, turns of the computer, and allows the computer to restart.
		/// </summary>
		/// <remarks>
		/// The exitwin is called with flags EWX_SHUTDOWN, EWX_POWEROFF and EWX_REBOOT. If the computer does support restarting, the computer will restart. If not, the Operating System stops and no apps are running anymore.
		/// </remarks>
		Reboot = 0x00000002,
		/// <summary>
		/// Ends all running processes, prompts the user to end remaining processes and shuts down the Operating System. If the Operating System supports powering off, the computer turns itself off.
		/// </summary>
		/// <remarks>
		/// The ExitWindowsEx function is called with flags EWX_SHUTDOWN and EWX_POWEROFF. If the Operating System supports powering off, the computer will turn itself off. If not, the Operating System stops and it is safe to turn of the power manuelly.
		/// </remarks>
		ShutDown = 0x00000001,
		/// <summary>
		/// Ends all running processes, shuts down the Operating System, turns off the computer but does not actually shut off the power. From that point, you manuelly have to turn off the power. In other words: the Operating System performs a "Shut Down", however, it does not switch off the power so it forces the user to do so.
		/// </summary>
		/// <remarks>
		/// Use this option when you want the computer to halt, or when you want to notify the user that a program restart is necessary, but instead of only prompting the user with a message you want to force the computer to shut down, this is your option.
		/// Different computers/displays need different time to shut down. Therefore the following steps are taken in case the powering off operation should fail: after 5 seconds the Operating System will show a window saying that it is safe to turn off the power. After 15 seconds, a forced powering off operation will be called so that the power will actually
		/// be shut off. This means that in case the computer can be powered off, all user data should have been saved within this time...
		/// </remarks>
		PowerOff = 0x00000008,
		/// <summary>
		/// Instead of restarting, log-off the current user ("Microsoft(tm) Windows XP" Log off!).
		/// </summary>
		/// <remarks>
		/// This means that all running applications will be terminated and the user will be asked to save all unsaved data, but the computer stays on. The user will be logged off and a new logon windows will appear. Note that every logged on user has it's own set of applications and that logging off one user does not necesarrily mean that the other users will also be logged off.
		/// </remarks>
		LogOff = 0x00000000,
		/// <summary>
		/// Hibernate the computer, i.e. save the current data to the hard disk and shut down the Windows NT kernel.
		/// </summary>
		/// <remarks>
		/// In order for this flag to work, the paging file must have a minimum initial size equal to the main memory of the machine, the current paging size must be greater than or equal to the minimum size requirement, and enough hard disk space must be free for a file that contains a copy of main memory.
		/// </remarks>
		Hibernate = -2,
		/// <summary>
		/// Suspend the computer, i.e. Turn off the monitor in DOS and cancel power management timeouts. In Windows NT, cancel the current Power Management timeout and start the Display Timeout interval and wait for timeout to expire. Turn off the monitor after the timeout expires. Power on the monitor if the mouse or keyboard is used or if a power event such as a battery change occurs.
		/// </summary>
		Suspend = -1,
	}
}
