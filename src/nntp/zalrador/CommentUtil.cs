/*
 * Runs comment moderation calls in the background. Each public method builds a command whose
 * constructor starts a named thread. That thread opens an edit-server RpcClient, makes the call
 * and logs any exception under the command's name. Callers return at once and get no result or
 * error back.
 */
using System;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	public class CommentUtil {
		private CommentUtil() {
		}
		
		public static void DeleteComment(long commentID) {
			new CmdDeleteComment(commentID);
		}
		
		public static void BanWritingComments(long commentID) {
			new CmdBanComment(commentID);
		}
		
		private abstract class Command {
			private string name;
			
			protected abstract void Run(RpcClient rpc);
			
			public Command(string name) {
				this.name = name;
			}
			
			/// <summary>
			/// Subclass constructors call this only after setting their fields. Calling it from the
			/// base constructor would start the thread before commentID was assigned.
			/// </summary>
			protected void StartThread() {
				ThreadUtil.StartThread(name, Run);
			}
			
			private void Run() {
				try {
					// The using block disposes the client even when the call throws.
					using(RpcClient rpc = new RpcClient(RpcClient.ServerType.Edit)) {
						Run(rpc);
					}
				} catch(Exception ex) {
					AppLog.Log(name, ex);
				}
			}
		}
		
		private class CmdDeleteComment : Command {
			private long commentID;

			public CmdDeleteComment(long commentID) : base("DeleteComment") {
				this.commentID = commentID;
				StartThread();
			}

			protected override void Run(RpcClient rpc) {
				rpc.DeleteComment(commentID);
			}
		}
		
		private class CmdBanComment : Command {
			private long commentID;

			public CmdBanComment(long commentID) : base("BanComment") {
				this.commentID = commentID;
				StartThread();
			}

			protected override void Run(RpcClient rpc) {
				rpc.BanComment(commentID);
			}
		}
	}
}
