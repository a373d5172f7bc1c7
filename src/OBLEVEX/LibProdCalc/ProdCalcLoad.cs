/*
 * Loads calculation plugins from a directory to read their descriptive fields, hand back an
 * instance, or run DoCalc on a fresh instance; Service instead sends a calculation request to a
 * remote server. Each local path expects a file a_name + ".DLL" directly under a_dir, so a_dir
 * needs a trailing separator, holding a type a_name.a_name whose direct base type is
 * Library.ProdCalc. During loading, a resolver for a_dir is hooked into the current AppDomain and
 * unhooked afterwards. Failures are gathered into one message and thrown as a single prefixed
 * Exception only after the unhook.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Reflection;
using Library.Proxy;
using System.Text;

namespace Library
{
	public class ProdCalcLoad
	{
		static public string GetInfoXML(string a_dir, string a_name)
		{
			return GetInfo(a_dir, a_name).MarkupOut(false);
		}

		static public Packet GetInfo(string a_dir, string a_name)
		{
			Packet			info;
			string			err, file, full;
			Assembly		ass;
			Type			type;
			FieldInfo		vnum, comment, tempInfo;
			Object			temp;
			AssemblyResolve	resolve;

			info = new Packet();
			err = string.Empty;
			file = a_dir + a_name + ".DLL";
			full = a_name + "." + a_name;

			resolve = new AssemblyResolve(a_dir);
			// Hooked before loading so the plugin's dependencies can be resolved through a_dir;
			// the catch below takes every load failure, so execution still reaches the removal.
			AppDomain.CurrentDomain.AssemblyResolve += resolve.EventHandler;

			try
			{
				ass = LibAssembly.AssemblyUtility.Get(file);
				type = ass.GetType(full);
				if (type == null)
				{
					err = "Cannot find class \"" + a_name + "\" in file \"" + file + "\"";
				}
				else
				{
					// Only a direct subclass passes: a class deriving from another ProdCalc
					// subclass is rejected, because just the immediate base type's name is
					// compared.
					if (type.BaseType.FullName == "Library.ProdCalc")
					{
						vnum = type.GetField("VNum");
						comment = type.GetField("Comment");
						tempInfo = type.GetField("Info");
                        try
                        {
                            // A throwaway instance is built only to read what its constructor put
                            // in VNum, Comment and Info; the Info entries are imported into the
                            // result alongside VNum and Comment.
                            temp = Activator.CreateInstance(type);

                            info["VNum"] = (string)vnum.GetValue(temp);
                            info["Comment"] = (string)comment.GetValue(temp);
                            info.Import((Packet)tempInfo.GetValue(temp));
                        }
                        catch (Exception e)
                        {
                            err = "Cannot make class \"" + a_name + "\" {" + e.GetBaseException().Message + "}";
                        }
					}
					else
					{
						err = "Class \"" + a_name + "\" was not derived from Library.ProdCalc";
					}
				}
			}
			catch(Exception e)
			{
				err = "Cannot load file \"" + file + "\" {" + e.GetBaseException().Message + "}";
			}

			AppDomain.CurrentDomain.AssemblyResolve -= resolve.EventHandler;

			// The message alone carries the cause, because the original exception object is not
			// attached as an inner exception.
			if (err.Length != 0) throw new Exception("ProdCalcLoad.GetInfo - " + err);

			return info;
		}

		static public ProdCalc GetObject(string a_dir, string a_name)
		{
			ProdCalc		calc;
			string			err, file, full;
			Assembly		ass;
			Type			type;
			AssemblyResolve	resolve;

			calc = null;
			err = string.Empty;
			file = a_dir + a_name + ".DLL";
			full = a_name + "." + a_name;

			resolve = new AssemblyResolve(a_dir);
			AppDomain.CurrentDomain.AssemblyResolve += resolve.EventHandler;

			try
			{
				ass = LibAssembly.AssemblyUtility.Get(file);
				type = ass.GetType(full);
				if (type == null)
				{
					err = "Cannot find class \"" + a_name + "\" in file \"" + file + "\"";
				}
				else
				{
					if (type.BaseType.FullName == "Library.ProdCalc")
					{
                        // Unlike GetInfo, a constructor failure here falls to the outer catch and
                        // is reported as a load error.
                        calc = (ProdCalc)Activator.CreateInstance(type);
					}
					else
					{
						err = "Class \"" + a_name + "\" was not derived from Library.ProdCalc";
					}
				}
			}
			catch(Exception e)
			{
				err = "Cannot load file \"" + file + "\" {" + e.GetBaseException().Message + "}";
			}

			AppDomain.CurrentDomain.AssemblyResolve -= resolve.EventHandler;

			if (err.Length != 0) throw new Exception("ProdCalcLoad.GetObject - " + err);

			return calc;
		}

		static public void Invoke(string a_dir, string a_name, ProdProfile Profile, Packet DataPerson, Packet DataIn, Packet DataOut, string Action)
		{
			// Runs without a progress callback, leaving the instance's Progress as its constructor
			// set it.
			Invoke(a_dir, a_name, Profile, DataPerson, DataIn, DataOut, Action, null);
		}

		static public void Invoke(string a_dir, string a_name, ProdProfile Profile, Packet DataPerson, Packet DataIn, Packet DataOut, string Action, CallbackProdCalcProgress f_progress)
		{
			string			err, file, full;
			Assembly		ass;
			Type			type;
			FieldInfo		vnum, comment, path, progress;
			MethodInfo		docalc;
			Object			temp;
			Object[]		argv;
			AssemblyResolve	resolve;

			err = string.Empty;
			file = a_dir + a_name + ".DLL";
			full = a_name + "." + a_name;

			resolve = new AssemblyResolve(a_dir);
			AppDomain.CurrentDomain.AssemblyResolve += resolve.EventHandler;

			try
			{
				ass = LibAssembly.AssemblyUtility.Get(file);
				type = ass.GetType(full);
				if (type == null)
				{
					err = "Cannot find class \"" + a_name + "\" in assembly \"" + file + "\"";
				}
				else
				{
					if (type.BaseType.FullName == "Library.ProdCalc")
					{
						vnum = type.GetField("VNum");
						comment = type.GetField("Comment");
						path = type.GetField("RPath");
						progress = type.GetField("Progress");
						docalc = type.GetMethod("DoCalc");
                        try
                        {
                            temp = Activator.CreateInstance(type);

                            // The plugin directory is stored in RPath before DoCalc is called;
                            // Progress is only overwritten when a callback was given.
                            path.SetValue(temp, a_dir);
                            if (f_progress != null)
                            {
                                progress.SetValue(temp, f_progress);
                            }
                            try
                            {
                                // Argument order must match DoCalc's parameter list. Exceptions
                                // thrown inside DoCalc arrive wrapped by reflection, so
                                // GetBaseException reports the innermost message together with the
                                // plugin's Comment and VNum.
                                argv = new Object[5] { Profile, DataPerson, DataIn, DataOut, Action };

                                docalc.Invoke(temp, argv);
                            }
                            catch (Exception e)
                            {
                                err = "Error in class \"" + a_name + "\" (" + comment.GetValue(temp).ToString()
                                    + " Version " + vnum.GetValue(temp).ToString() + ") {" + e.GetBaseException().Message + "}";
                            }
                        }
                        catch (Exception e)
                        {
                            err = "Cannot make class \"" + a_name + "\" {" + e.GetBaseException().Message + "}";
                        }
					}
					else
					{
						err = "Class \"" + a_name + "\" was not derived from Library.ProdCalc";
					}
				}
			}
			catch(Exception e)
			{
				err = "Cannot load assembly \"" + file + "\" {" + e.Message + "}";
			}
			AppDomain.CurrentDomain.AssemblyResolve -= resolve.EventHandler;
			if (err.Length != 0) throw new Exception("ProdCalcLoad.Invoke - " + err);
		}

		static public void Service(
			Window owner,
			ProxySetup	proxy_setup,
			string the_url,
			int the_timeout,
			string the_gate,
			string the_key,
			string the_product,
			Packet DataPerson,
			Packet DataIn,
			Packet DataOut,
			string Action
			)
		{
			// Passes the owner through UIThunk.WindowToForm and delegates to the Form overload.
			Service(UIThunk.WindowToForm(owner), proxy_setup, the_url, the_timeout, the_gate, the_key, the_product, DataPerson, DataIn, DataOut, Action);
		}

		static public void Service(
			Form owner,
			ProxySetup	proxy_setup,
			string the_url,
			int the_timeout,
			string the_gate,
			string the_key,
			string the_product,
			Packet DataPerson,
			Packet DataIn,
			Packet DataOut,
			string Action
			)
		{
			string			service, command;
			string			data, md5;
			XmlDocument		doc;
			ManagerObj		prod;

			try
			{
				service = "Product";
				command = "Calculate " + Action;

				// Request envelope holding the gate, the fixed service name, a command made of
				// "Calculate" and the action, and the product, personal and input packets as
				// markup.
				data = ""
					+ "<Data>\r\n"
					+ "\t<Gate Data=\"" + the_gate + "\" />\r\n"
					+ "\t<Service Data=\"" + service + "\" />\r\n"
					+ "\t<Command Data=\"" + command + "\" />\r\n"
					+ "\t<Parameter>\r\n"
					+ "\t\t<Product Data=\"" + the_product + "\" />\r\n"
					+ "\t\t<Personal>\r\n" + DataPerson.MarkupOut(false) + "\t\t</Personal>\r\n"
					+ "\t\t<In>\r\n" + DataIn.MarkupOut(false) + "\t\t</In>\r\n"
					+ "\t</Parameter>\r\n"
					+ "</Data>\r\n"
					;
				data = MyXMLText.Collapse(data);

				// The signature is the Base64 MD5 of the collapsed text followed by the key, UTF-8
				// encoded. It has to be computed after Collapse, because the collapsed string is
				// what gets sent.
				md5 = Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(new UTF8Encoding().GetBytes(data + the_key)));

				doc = new XmlDocument();

				prod = proxy_setup.GetManager();

				prod.Parent		= owner;

				prod.Url = the_url;
				prod.Timeout = the_timeout;

				doc.LoadXml(prod.Service(data, md5));

				// A reply with an Error element becomes an exception carrying its Data attribute,
				// and DataOut is left untouched in that case.
				if (doc["Data"]["Error"] != null)
				{
					throw(new Exception(doc["Data"]["Error"].GetAttribute("Data")));
				}

				// DataOut is cleared before the Out element is read in, so no earlier entries
				// survive.
				DataOut.Reset();
				DataOut.MarkupIn(doc["Data"]["Out"].OuterXml, "Out");
			}
			catch (Exception e)
			{
				// Every failure, including server-reported errors, leaves as a new Exception that
				// keeps only the message.
				throw(new Exception("ProdCalcLoad.Service - " + e.Message));
			}
		}
	}
}
