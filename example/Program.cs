// Does Unity's part: calls one of GooglePlay's flows. Run it from the repository root, so that
// Application.dataPath is the root's Assets folder.
// Usage: <publish|resume|update> <package> <title> <description>
switch (args[0]) {
case "publish":
	GooglePlay.Publish (args[1], args[2], args[3]);
	break;
case "resume":
	GooglePlay.ResumeAfterUploadSucceeded (args[1], args[2], args[3]);
	break;
case "update":
	GooglePlay.Update (args[1], args[2], args[3]);
	break;
}
