/*
 * Serves as base event data carrying an optional APIError. Failure needs a non-null error whose
 * IsError is true, and success is simply not failure, so a missing error counts as success.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Events {
  public class AppEventArgs : System.EventArgs {
    public APIError APIError;

    public AppEventArgs() { }

    public AppEventArgs(APIError error) {
      this.APIError = error;
    }

    public bool IsSucceedAPI {
      get { return !this.IsFailureAPI; }
    }
    public virtual bool IsFailureAPI {
      get { return this.APIError != null && this.APIError.IsError; }
    }

    public override string ToString() {
      return string.Format("[AppEvent: IsSucceedAPI={0}, IsFailureAPI={1}]", this.IsSucceedAPI, this.IsFailureAPI);
    }
  }
}
