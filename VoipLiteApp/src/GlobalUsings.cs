global using LogUtil = VoipLiteUtilities.LogUtil;
