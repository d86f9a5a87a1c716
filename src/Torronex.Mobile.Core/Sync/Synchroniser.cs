/*
 * Runs a background loop that, about every 30 seconds, pushes unsent local log events to the
 * server, pulls the server's person list into the local repository, fetches photos still missing
 * for stored people, and then raises OnUpdate. Start creates the cancellation source and task, and
 * Stop cancels them and waits briefly. Logs are uploaded before people are downloaded because a
 * hidden person is deleted only once none of their logs is still unsent. The missingImages list
 * lasts as long as the instance, so an image the server returned empty is not asked for again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using BradaLix.API.Interfaces;
using Cirrious.CrossCore;
using Torronex.Mobile.Core.Sync;
using Torronex.Mobile.Core.Model;
using Torronex.API.Model;
using Torronex.Mobile.Core.Services;
using Torronex.API;

namespace Torronex.Mobile.Core.Sync
{
	public class Synchroniser : ISynchroniser
	{
		public const string apikey = "1234";


		/// <summary>
		/// Non-null while a loop is running; Start checks it so only one loop is created.
		/// </summary>
		Task worker;
		CancellationTokenSource cts;

		// images the server could not give, not asked for again
		readonly List<string> missingImages = new List<string>();

		readonly IRepository repo;

		public Synchroniser(IRepository repository)
		{
			repo = repository;

		}

		void DoWork(CancellationToken token)
		{
			// This starts 29 s in the past, so with the 100 ms polling below and the > 30 test,
			// the first pass runs about one second after Start instead of waiting a full interval.
			DateTime LastSync = DateTime.Now.AddSeconds(-29);
			while (!token.IsCancellationRequested)
			{
				try
				{
					if ((DateTime.Now - LastSync).TotalSeconds > 30)
					{
						var device = repo.Get<Setting>(x => x.Name == "DeviceId");
						var url = repo.Get<Setting>(x => x.Name == "Url");

						// If either setting is absent or empty the pass is skipped, but LastSync
						// is still reset, so the next check comes 30 s later.
						if (device != null && !string.IsNullOrEmpty(device.Value) && url != null && !string.IsNullOrEmpty(url.Value))
						{
							// Initialize is called on every pass, so a changed Url setting takes
							// effect on the next cycle.
							Torronex.API.Interface.Instance.Initialize(apikey, url.Value);

							// Step 1 Upload the latest logs
							UploadLogs(device, url, token);

							// Step 2 Download the latest people
							DownloadPeople(device, url,false);

							// Step 3 Download supporting photos
							DownloadPhotos(device,url);


							if (OnUpdate != null)
								OnUpdate ();
						}

						LastSync = DateTime.Now;
					}
				}
				catch (Exception ex)
				{
					Mvx.Error("Sync failed: {0}", ex.Message);
					// Resetting the time after a failure makes the next attempt wait 30 s rather
					// than retrying every 100 ms.
					LastSync = DateTime.Now;
				}
				// The wait returns early when the token is cancelled, so Stop is seen within one
				// poll.
				token.WaitHandle.WaitOne(100);
			}
		}

        public void DownloadPeople(Setting deviceId, Setting Url, bool refresh = false)
		{
			var ImageService = Mvx.Resolve<IImageService>();

			var people = Torronex.API.Interface.Instance.GetPeople(deviceId.Value,refresh);

			if (people != null && people.Count>0)
			{
                foreach (var x in people)
                {


                    var PhotoPath = string.Empty;
                    if (x.ImageData != null)
                    {
                        PhotoPath = ImageService.SavePhoto(x.ImageData);
                    }

                    // PhotoPath stays empty when the server sent no image data, which marks the
                    // person for DownloadPhotos.
                    var person = new Torronex.Mobile.Core.Model.Person() { Id = Convert.ToInt32(x.Id), Name = x.Name, Pin = x.PIN, PhotoPath = PhotoPath, ImageId = x.Photo };
                    if (x.Status == PersonStatus.Visible)
                    {
                        var exist = repo.Get<Torronex.Mobile.Core.Model.Person>(person.Id);
                        if (exist != null)
                        {
                            // keep the saved photo while the person's image is the same
                            if (x.ImageData == null && exist.ImageId == person.ImageId)
                            {
                                person.PhotoPath = exist.PhotoPath;
                            }
                            repo.Update(person);
                        }
                        else
                        {
                            repo.Insert(person);
                        }
                    }
                    else
                    {
                        var exist = repo.Get<Torronex.Mobile.Core.Model.Person>(person.Id);
                        // A person who is no longer visible is kept while any of their logs has
                        // OnServer false, because UploadLogs still looks up that person's Pin.
                        if (exist != null && repo.Get<Torronex.Mobile.Core.Model.LogEvent>(l => l.PersonId == exist.Id && !l.OnServer) == null)
                        {
                            repo.Delete<Torronex.Mobile.Core.Model.Person>(exist.Id);
                        }
                    }

                }


			}

		}


		void DownloadPhotos (Setting deviceId, Setting Url)
		{
			// Grab supporting images
			var ImageService = Mvx.Resolve<IImageService>();
			try
			{
				using (var db = repo.CreateContext ())
				{
					// At most 10 people per pass, and only those with an ImageId, no saved photo,
					// and no earlier empty reply.
					var photos = repo.Query<Model.Person> (db).Where(x=>!string.IsNullOrEmpty(x.ImageId) && string.IsNullOrEmpty(x.PhotoPath) && !missingImages.Contains(x.ImageId)).Take(10);

					foreach (var item in photos)
					{
						if (!string.IsNullOrEmpty(item.ImageId))
						{
							var data = Torronex.API.Interface.Instance.GetImage(deviceId.Value,item.ImageId);

							if (data != null && data.Length > 0)
							{
								var imageId = ImageService.SavePhoto(data);

								item.PhotoPath = imageId;

								this.repo.Update<Torronex.Mobile.Core.Model.Person>(item);

							}
							else
							{
								// A null or empty reply is recorded, and the list is never
								// cleared.
								missingImages.Add(item.ImageId);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Mvx.Error("Photos not downloaded: {0}", ex.Message);
			}
		}

		void UploadLogs(Setting deviceId, Setting Url, CancellationToken token)
		{
			Uri uri = new Uri (Url.Value + "addlog?format=json");



			// Get logs not yet pushed

			using (var db = repo.CreateContext ())
			{
				// At most 10 unsent logs per pass. The rest, and any that fail, keep OnServer
				// false and are retried on a later pass.
				var logs = repo.Query<Model.LogEvent> (db).Where (x => !x.OnServer).Take(10).ToList ();

				if (logs != null && logs.Count() > 0) {

					foreach (var log in logs) 
					{
						// After cancellation the remaining logs are skipped and stay unsent.
						if (!token.IsCancellationRequested) 
						{

							// Each log has its own handler, so one failure does not stop the
							// others.
							try 
							{
								// get the photo 
								byte[] photoback = null;

								var service = Mvx.Resolve<IImageService> ();
								if (service != null) 
								{
									photoback = service.GetPhoto(log.Photo);
								}

								var logitem = new Torronex.API.Model.LogEvent
								{
									EventType = log.EventCode,
									EmployeeIdentifier = this.repo.Get<Torronex.Mobile.Core.Model.Person> (log.PersonId).Pin,
									LogDateTime = log.LogDateTime,
									GPS = log.GPS,
									Image = photoback
								};





								// Only a true result marks the log as sent. A false result leaves
								// it for the next pass.
								if (Torronex.API.Interface.Instance.PutLog(deviceId.Value,logitem))
								{
									// mark as completed
									log.OnServer = true;
									repo.Update<Torronex.Mobile.Core.Model.LogEvent> (log);
								}



							} 
							catch (Exception ex) {
								Mvx.Error("Log {0} not uploaded: {1}", log.Id, ex.Message);
							}
						}
					}
				}
			}


		}

		#region ISynchroniser implementation

		public void Start ()
		{
			if (worker == null) 
			{
				cts = new CancellationTokenSource ();
				var token = cts.Token;

				// The token also goes to the Task, so a cancellation before the task begins keeps
				// DoWork from running.
				worker = new Task (() => DoWork (token), token);

				worker.Start ();
			}
		}

		public void Stop ()
		{
			if (cts != null)
				cts.Cancel ();

			if (worker != null) 
			{
				// Waits at most 100 ms and then clears worker whether or not the loop has ended,
				// so a later Start builds a new source and task.
				Task.WaitAny (new[] { worker }, 100);

				worker = null;
			}
		}

		#endregion

		#region ISynchroniser implementation

		/// <summary>
		/// Raised on the worker thread after each pass in which both settings were present.
		/// </summary>
		public event UpdateEvent OnUpdate;

		#endregion

	}
}
