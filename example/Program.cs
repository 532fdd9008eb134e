// Restores the backup folder named on the command line into Recovered.pst in the current folder.
new PST_RestorerLogic.PST_Restorer(args[0], false).RestorePST();
