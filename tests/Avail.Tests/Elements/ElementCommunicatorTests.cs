using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Elements.Implementations;
using AVAIL.Elements.Models;
using Xunit;

namespace Avail.Tests.Elements
{
    public class ElementCommunicatorTests
    {
        [Fact]
        public async Task SentProjectIsReceivedFromItsFolderAndTheFileRemoved()
        {
            var config = new BinaryFileStorageConfiguration { BasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), Capacty = 10, NotificationTime = 100 };
            var project = new Project { Id = Guid.NewGuid(), Name = "Tower" };
            var received = new TaskCompletionSource<ElementsRecievedArgs>();

            using (var receiver = new ElementCommunicator(new BinaryFileStorage(config)))
            using (var sender = new ElementCommunicator(new BinaryFileStorage(config)))
            {
                await sender.Send(new PluginProject { PluginId = Guid.NewGuid(), Version = "Revit2024" }, project,
                    new[] { new Element { Id = "f1", Name = "Door", Entity = "Family" } },
                    new[] { new ElementInstance { UniqueId = "i1", ParentId = "f1", Level = "L1" } });
                var folder = Path.Combine(config.BasePath, "Revit2024", project.Id.ToString());
                Assert.Single(Directory.GetFiles(folder, "*.bin"));

                // Started after the send: the receiver takes the file up from its folder.
                receiver.Subscribe((args, ct) => { received.TrySetResult(args); return Task.CompletedTask; });
                receiver.Start();

                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
                var args = await received.Task;
                Assert.Equal("Revit2024", args.PluginProject.Version);
                Assert.Equal(project.Id, args.Project.Id);
                Assert.Equal("Door", args.Elements.Single().Name);
                Assert.Equal("L1", args.Instances.Single().Level);

                for (var i = 0; i < 50 && Directory.GetFiles(folder, "*.bin").Any(); i++)
                    Thread.Sleep(100);
                Assert.Empty(Directory.GetFiles(folder, "*.bin"));
            }
            Directory.Delete(config.BasePath, true);
        }

        [Fact]
        public async Task ASubscriberThatAcknowledgedIsNotCalledAgainWhileAnotherRetries()
        {
            var config = new BinaryFileStorageConfiguration { BasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), Capacty = 10, NotificationTime = 100 };
            var acknowledged = 0;
            var failures = 0;

            using (var storage = new BinaryFileStorage(config))
            using (var communicator = new ElementCommunicator(storage))
            {
                var file = storage.Save(new PluginProject { Version = "Revit2024" }, new Project { Id = Guid.NewGuid() }, new Element[0], new ElementInstance[0]);
                communicator.Subscribe((args, ct) => { acknowledged++; return Task.CompletedTask; });
                // Fails twice, so the file takes three rounds.
                communicator.Subscribe((args, ct) => failures++ < 2 ? throw new IOException("busy") : Task.CompletedTask);

                await communicator.Process(file);

                Assert.Equal(3, failures);
                Assert.Equal(1, acknowledged);
                Assert.False(File.Exists(file));
            }
            Directory.Delete(config.BasePath, true);
        }

        [Fact]
        public void SavingBeyondCapacityDropsTheOldestFile()
        {
            var config = new BinaryFileStorageConfiguration { BasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), Capacty = 2, NotificationTime = 100 };
            var pluginProject = new PluginProject { Version = "Revit2024" };
            var project = new Project { Id = Guid.NewGuid() };

            using (var storage = new BinaryFileStorage(config))
            {
                var saved = Enumerable.Range(0, 3).Select(i =>
                {
                    Thread.Sleep(50);
                    return storage.Save(pluginProject, project, new Element[0], new ElementInstance[0]);
                }).ToList();

                Assert.Equal(saved.Skip(1), storage.LoadFilesFromDisk());
            }
            Directory.Delete(config.BasePath, true);
        }
    }
}
