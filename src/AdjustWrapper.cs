/*
 * Unity component that extends the Adjust SDK component. Outside the Editor, Awake keeps its
 * object alive across scene loads. Unless the inherited startManually flag is set, it builds an
 * AdjustConfig from the inherited inspector settings plus the serialized app secret signature,
 * then starts the SDK.
 */
using UnityEngine;

public class AdjustWrapper : global::com.adjust.sdk.Adjust
{
	[Space]
	[Header("APP SECRET SIGNATURE")]
	[SerializeField] private long _secretId;
	[SerializeField] private long _info1;
	[SerializeField] private long _info2;
	[SerializeField] private long _info3;
	[SerializeField] private long _info4;

	private const string errorMsgEditor = "[Adjust]: SDK can not be used in Editor.";

	private void Awake()
	{
		if (IsEditor())
			return;

		DontDestroyOnLoad(transform.gameObject);

		if (!startManually)
		{
			// The third argument is true only when the chosen level is Suppress, so the config
			// accepts that level instead of ignoring it.
			var adjustConfig = new com.adjust.sdk.AdjustConfig(appToken, environment, logLevel == com.adjust.sdk.AdjustLogLevel.Suppress);
			adjustConfig.setLogLevel(logLevel);
			adjustConfig.setSendInBackground(sendInBackground);
			adjustConfig.setEventBufferingEnabled(eventBuffering);
			adjustConfig.setLaunchDeferredDeeplink(launchDeferredDeeplink);

			// The signature must be set before start, because start takes this config as it is at
			// that point.
			adjustConfig.setAppSecret(_secretId, _info1, _info2, _info3, _info4);

			global::com.adjust.sdk.Adjust.start(adjustConfig);
		}
	}

	private static bool IsEditor()
	{
		return Application.isEditor;
	}
}
