/*
 * Runs licence checks against a remote server on a background thread and records each outcome in
 * the inherited licence status. check chooses between a full renewal, a lighter hash check and a
 * purely local decision, based on day counts. activateLic and deactivateLic start activation or
 * deactivation. comms starts at most one worker at a time. Each worker posts an XML request built
 * by comDocument through post, writes any returned data to the save path, sets the server message
 * and status, and finally calls killWorker to free the slot. Static reload and recheck flags let
 * callers poll the result.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Net;
using System.Security;
using System.Threading;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Env;
using MireTra.Agnostic.Extensions;

namespace MireTra.Agnostic.Licensing
{
						/// <summary>
						/// Client-side licence manipulater
						/// </summary>
						public class FAClientSideLicence : FALicence {
						
                                /// <summary>
                                /// Picks which worker method comms starts. NOTHING has no case
                                /// there.
                                /// </summary>
                                private enum FALicActivity
                                {
                                    NOTHING,
                                    ACTIVATING,
                                    DEACTIVATING,
                                    FULL,
                                    HASH
                                }

						/// <summary>
						/// The default endpoint, stored Base64-encoded and decoded once when the
						/// type loads. setServerAddress replaces it.
						/// </summary>
						private static String sServerAddress = "aHR0cDovL2xpY2VuY2UuZXhhbXBsZS9MaWNlbmNlci8=".fromBase64();
						/// <summary>
						/// Set by the workers after they write new licence data, and reported by
						/// reload(). Nothing in this class clears it.
						/// </summary>
						private static bool bReload = false;
						
                                /// <summary>
                                /// Non-null while a worker runs. comms starts nothing new until
                                /// killWorker clears it.
                                /// </summary>
                                private Thread tWorker;
                                private String sServMessage = "";
                                private string sSavePath = "";
						
						/// <summary>
						/// Static, so a worker's request for a local recheck is visible to callers
						/// without a reference to this instance.
						/// </summary>
						private static bool bRecheckLocal = false;

                    public FAClientSideLicence(SecureString sProduct, SecureString sSharedSalt) : base(sProduct, sSharedSalt) { }
                    public FAClientSideLicence(SecureString sProduct, SecureString sSharedSalt, bool bLoadPrint) : base(sProduct, sSharedSalt, bLoadPrint) { }
                    public FAClientSideLicence(SecureString sProduct, char[] cSalt) : base(sProduct, cSalt) { }
	
        /// <summary>
        /// When the base load ends in ERROR, this also stores a localised message, so
        /// getServerMessage has text to show.
        /// </summary>
        public override void loadLicenceDetails(string sPath, System.Security.SecureString sKey)
        {
            base.loadLicenceDetails(sPath, sKey);
            if (getLicenceStatus() == FALicenceStatus.ERROR)
            {
                setServerMessage(Lang.Languages.getText(Lang.LANG.msg_err_licence));
            }
        }

    
						public static bool isCheckLocal() { return bRecheckLocal; }
						public static void noCheck() { bRecheckLocal = false; }
						public static void recheckLocal() { bRecheckLocal = true; }
						
						public void setSavePath(string s) { sSavePath = s; }
                                public void setServerMessage(String s) { sServMessage = s; }
                                public String getServerMessage() { return sServMessage; }

                                /// <summary>
                                /// An empty string is ignored, so the current address stays.
                                /// </summary>
                                public static void setServerAddress(String s) { if (s != "") { sServerAddress = s; } }
                                
                                
						public static void setToReload() { bReload = true; }
						public bool reload() { return bReload; }


						/// <summary>
						/// Sends the request and parses the reply. A reply that fails to parse but
						/// contains a message element has that message thrown, and the outer catch
						/// turns it into a return document. A WebException is rethrown, so workers
						/// can treat a lost connection on its own. Any other failure becomes a
						/// document whose root holds only a message element.
						/// </summary>
						private XDocument post(XDocument xTrans) {
							XDocument xRet = null;
                            try
                            {
                                MireTra.Agnostic.Proc.FAStackLogger.testStack();
                                String uri = sServerAddress;
                                WebProxy wProxy = MireTra.Agnostic.Net.FAProxy.getProxy();
                                String sResponse = MireTra.Agnostic.Net.FAHttpWebRequest.post(uri, xTrans.ToString(), wProxy);
                                
				

								try {
									xRet = XDocument.Parse(sResponse);
								} catch (Exception e) {
									if (sResponse.Contains("<message>")) {
										XDocument xError = XDocument.Parse(sResponse);
										throw new Exception(xError.Root.Element("message").Value);
									}
									throw e;
								}
							} catch (WebException e) {
								throw e;
							} catch (Exception e) {

								xRet = new XDocument(); 
								XElement xE = new XElement("return");
								xE.Add(new XElement("message", e.Message));
								xRet.Add(xE);
							}
							return xRet;
						}

						private XDocument comDocument(XElement xData, string sCommand) {
							
							// The request carries the command, the product salt as plain text, the
							// user's email, and the payload XML encrypted with the credential
							// pass.
							XElement xRoot = new XElement("post");
							XElement xUser = new XElement("user", getEmail());
							XElement xProduct = new XElement("product", getSalt().SecureStringToString());

							xData = new XElement("data",
								xData.ToString().encryptStringWithPassword(getPass())
							);

							String sCH = xData.Value.decryptStringWithPassword(getPass());

							xRoot.Add(new XElement("command", sCommand));
							xRoot.Add(xProduct);
							xRoot.Add(xUser);
							xRoot.Add(xData);

							XDocument xDoc = new XDocument(xRoot);
							return xDoc;
						}

						private XElement comElement(string sCommand) {
							XElement xLic = new XElement("lic");
							XElement xCommand = new XElement("command", sCommand);
							xLic.Add(xCommand);
							return xLic;
						}

                                /// <summary>
                                /// Clearing tWorker lets comms accept the next request. Callers
                                /// pass false when they have already set the final status, or when
                                /// a nested full() has already asked for the recheck.
                                /// </summary>
                                private void killWorker(bool bRecheck = true)
                                {
								tWorker = null;
								if (bRecheck)
								{
									recheckLocal();
								}
						}
                                

						/// <summary>
						/// Renewal: sends the exported licence and an MD5 hash of the saved file's
						/// text as a "renew" command.
						/// </summary>
						private void full(Object s)
                                {
                                    setChecking();
								bool bRecheck = true;
								try {
								XElement xRoot = new XElement("command");
									xRoot.Add(new XElement("data", exportLicenceDetails(getPass())));

									String sHash = sSavePath.getTextContent().stringToMD5();
									xRoot.Add(new XElement("hash", sHash));
									xRoot.Add(new XElement("product", getSalt().SecureStringToString()));
									xRoot.Add(new XElement("user", getEmail()));

									XDocument xRet = post(comDocument(xRoot, "renew"));
									// A reply with data replaces the saved licence file and flags
									// a reload. A message in the reply is optional.
									if (xRet.Root.Element("data") != null) {
										setLoading();
										sSavePath.setTextContent(xRet.Root.Element("data").Value);
									if (xRet.Root.Element("message") != null) {
									setServerMessage(xRet.Root.Element("message").Value);
									}
										setToReload();
									} else if (xRet.Root.Element("command") != null && xRet.Root.Element("command").Value.ToLower() == "unlicenced") {
									setLoading();
										sSavePath.setTextContent(xRet.Root.Element("data").Value);
									setServerMessage(xRet.Root.Element("message").Value);
									setToReload();
									} else {
                                        setServerMessage(xRet.Root.Element("message").Value); 
                                        setErrored();
									}

								} catch (WebException) {
									// When the server can't be reached, the saved licence file is
									// deleted, the status becomes an error, a reload is flagged,
									// and the no-internet message is stored.
									sSavePath.deleteFile();	setErrored();
									setToReload();
									setServerMessage(Lang.Languages.getText(Lang.LANG.err_lic_no_internet__revert_trial));
								} catch (Exception e) {
                                        setServerMessage(Lang.Languages.getText(Lang.LANG.msg_error_full_1p, e.Message)); 
							} finally {
									killWorker(bRecheck);
							}
						}


						/// <summary>
						/// Lighter check: sends the email, the hash of the saved file and the
						/// stored authentication as a "check" command. Any reply other than "ok"
						/// sets RECHECK and runs full() on this same thread. full()'s own
						/// killWorker then requests the recheck, so this method passes false.
						/// </summary>
						private void hash(Object s)
                                {
                                    setChecking();
								bool bRecheck = true;
								try {
								XElement xRoot = new XElement("command");
									xRoot.Add(new XElement("user", getEmail()));

									String sHash = sSavePath.getTextContent().stringToMD5();
									xRoot.Add(new XElement("hash", sHash));
									xRoot.Add(new XElement("debug", "false"));
									xRoot.Add(new XElement("auth", getAuthentication()));

									XDocument xRet = post(comDocument(xRoot, "check"));
									if (xRet.Root.Element("message") != null) {
										if (xRet.Root.Element("message").Value.ToLower() == "ok") {
											setLoading();
											setToReload();
										} else {
												setServerMessage(xRet.Root.Element("message").Value);
												setRecheck();
												bRecheck = false;
												full(s);
										}
									} else {
										setErrored();
									}
								} catch (WebException) {
									bRecheck = false;
									setRecheck();
									full(s);
								} catch (Exception e) {
									setServerMessage(Lang.Languages.getTextLower(Lang.LANG.msg_error_hash_check_1p,e.Message));
							} finally {
							killWorker(bRecheck);
							}
						}

						private void act(Object s)
                                {
                                    // The status from before checking, restored if the server
                                    // can't be reached.
                                    FALicenceStatus eLastPossible = getLicenceStatus();
                                    setChecking();
							bool bRecheck = true;

								try {
								XElement xRoot = new XElement("command");
									xRoot.Add(new XElement("data", exportLicenceDetails(getPass())));
									xRoot.Add(new XElement("product", getSalt().SecureStringToString()));
									xRoot.Add(new XElement("machine", FAEnvironment.getMachineName()));
									xRoot.Add(new XElement("user", getEmail()));

									try {
										XDocument xRet = post(comDocument(xRoot, "activate"));
										// Returned data is saved first. An "unlicenced" or
										// "usernamepassmissmatch" command then overrides it with
										// UNLICENCED and returns, and the finally block still runs
										// with no recheck.
										if (xRet.Root.Element("data") != null) {
										setLoading();
											sSavePath.setTextContent(xRet.Root.Element("data").Value);
											setToReload();
										}
										if (xRet.Root.Element("command") != null) {
										if (xRet.Root.Element("command").Value.ToLower() == "unlicenced"
											|| xRet.Root.Element("command").Value.ToLower() == "usernamepassmissmatch")
										{
											setServerMessage(xRet.Root.Element("message").Value);
											setUnlicenced();
											bRecheck = false;
											return;
										}
										}
								// Any remaining message marks an error, even when data was just
								// saved above.
								if (xRet.Root.Element("message") != null) {
									setServerMessage(xRet.Root.Element("message").Value);
								setErrored();
								}
							} catch (WebException) {
								bRecheck = false;
                                        setLicenceStatus(eLastPossible);
                                        setServerMessage(Lang.Languages.getTextLower(Lang.LANG.err_lic_no_internet));
									} catch (Exception e) {
									setServerMessage(Lang.Languages.getTextLower(Lang.LANG.msg_error_activating_1p, e.Message)); 
							}
							} finally {
							killWorker(bRecheck);
							}
						}

						/// <summary>
						/// Deactivation: mirrors act(). Data is saved and a message stored, and any
						/// command other than "deactivated" marks an error. With no command
						/// element, the status is whatever setLoading or setChecking left.
						/// </summary>
						private void deact(Object s)
                                {
                                    FALicenceStatus eLastPossible = getLicenceStatus();
                                    setChecking();
							bool bRecheck = true;

								try {
								XElement xRoot = new XElement("command");
									xRoot.Add(new XElement("data", exportLicenceDetails(getPass())));
									xRoot.Add(new XElement("product", getSalt().SecureStringToString()));
                                    xRoot.Add(new XElement("user", getEmail()));

									XDocument xRet = post(comDocument(xRoot, "deactivate"));
									if (xRet.Root.Element("data") != null) {
									setLoading();
										sSavePath.setTextContent(xRet.Root.Element("data").Value);
									setToReload();
									}
									if (xRet.Root.Element("message") != null) {
									setServerMessage(xRet.Root.Element("message").Value); 
								}
								if (xRet.Root.Element("command") != null) {
										if (xRet.Root.Element("command").Value.ToLower() != "deactivated")
										{
											setErrored();
										}
									}
							} catch (WebException) {
								bRecheck = false;
                                        setLicenceStatus(eLastPossible);
                                        setServerMessage(Lang.Languages.getTextLower(Lang.LANG.err_lic_no_internet));
							} catch (Exception e) {
									setServerMessage(Lang.Languages.getTextLower(Lang.LANG.msg_error_deactivating_1p, e.Message)); 
							} finally {
							killWorker(bRecheck);
							}
						}

						private void comms(FALicActivity eCommand)
                                {
                                    // A request made while a worker runs is dropped without
                                    // notice.
                                    if (tWorker == null) {
                                        setServerMessage(""); 
									switch (eCommand) {
										case FALicActivity.FULL: {
                                                tWorker = new Thread(new ParameterizedThreadStart(full));
												break;
										}
									case FALicActivity.HASH: {
                                                tWorker = new Thread(new ParameterizedThreadStart(hash));
												break;
										}
									case FALicActivity.ACTIVATING: {
                                                tWorker = new Thread(new ParameterizedThreadStart(act));
												break;
										}
									case FALicActivity.DEACTIVATING: {
                                                tWorker = new Thread(new ParameterizedThreadStart(deact));
												break;
										}
									} tWorker.Name = "T: Checking";
									tWorker.Start();
								}


						}



						public void checkHash() {
                                comms(FALicActivity.HASH);
						}

						/// <summary>
						/// Checks the licence by contacting the server
						/// </summary>
						public void check() {
                                // Ticks since DateTime's zero point, read as a TimeSpan, give
                                // iToday as a whole-day count. getDayOfExpiry is compared with
                                // that count.
                                TimeSpan tMilSinceProgStart = new TimeSpan(DateTime.UtcNow.Ticks);
                                int iToday = (int)(tMilSinceProgStart.TotalDays);
							// A full renewal runs when the status is RECHECK, when the expiry day
							// count is below today's, or when today's day of the month equals
							// getDayOfNextFullCheck.
							if (getLicenceStatus() == FALicenceStatus.RECHECK ||
                                    getDayOfExpiry() < iToday  ||
									DateTime.UtcNow.Day == getDayOfNextFullCheck()) {
                                        comms(FALicActivity.FULL);
                                } else if (iToday % getDayOfNextLittleCheck() == 0) {
                                    checkHash();
                            } else {
                                    // With no server contact, a non-empty stored authentication
                                    // alone decides LICENCED over UNLICENCED.
                                    if (getAuthentication() != "") {
                                        setLicenced();
                                    } else {
                                        setUnlicenced();
                                    }
							}
                            MireTra.Agnostic.Proc.FAStackLogger.testStack();
						}

						public void activateLic() {
                                // Activation starts only from UNLICENCED or ERROR.
                                if (getLicenceStatus() == FALicenceStatus.UNLICENCED || getLicenceStatus() == FALicenceStatus.ERROR) {
                                    comms(FALicActivity.ACTIVATING);
                                }
						}

						public void deactivateLic() {
							// Deactivation starts only from LICENCED.
							if (getLicenceStatus() == FALicenceStatus.LICENCED) {
								comms(FALicActivity.DEACTIVATING);
							}
						}
						
					}
    }
