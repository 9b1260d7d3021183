namespace Squid {
    namespace Gameplay {
		/// <summary>
		/// Features that the tutorial can gate.
		/// </summary>
		public enum Feature { 
			// E.g. for TutorialMan testing -- force enable, request feature permission, and query whether feature should be permitted.
			Inking,
			Hypno,
		}
		
		/// <summary>
		/// How soon a gated feature may be used.
		/// </summary>
		public enum FeatureAllowed {
			// Available from an early point in the game.
			Always,
			
			// Should be blocked until player has gained control.
			AfterTutorial,
			
			// Should be blocked until player has gained control.
			// But always allow in the editor.
			AfterTutorialAlwaysEditor
		}
    }
}
