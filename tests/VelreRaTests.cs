/*
 * Unit tests that fix the observable behaviour of the VelreRa utility and caching types and of the
 * LorleRix DataObject, checking results through the public API only. Each test builds its own
 * instances, so no state passes between tests except the static TypeAssignabilityChecker. The
 * asynchronous tests bound each wait with WaitAsync or a polling limit, so a hang fails the test
 * instead of stalling the run, and they use TaskCompletionSource gates to hold an action at a
 * known point while the queue, executor or timer is changed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using VelreRa.Caching;
using VelreRa.Util;
using Xunit;

namespace DorvaLin.Tests
{
    public class VelreRaTests
    {
        [Fact]
        public void KeyValuePairParserReadsTrimmedPairsAndRejectsAnEmptyValue()
        {
            // ';' separates pairs and '=' separates key from value; the input has extra spaces
            // after each ';', which the assertions below show are trimmed away.
            var parser = new KeyValuePairParser(';', '=');
            parser.Parse("formatFilter=Presentation;   assocs=typedRef;    display=tree");

            Assert.Equal("Presentation", parser["formatFilter"]);
            Assert.Equal("tree", parser["display"]);
            // A key that was never parsed reads as string.Empty, so an indexer lookup does not
            // throw for an unknown key.
            Assert.Equal(string.Empty, parser["xxx"]);
            // A key followed by nothing after '=' makes Parse throw ArgumentException; a fresh
            // parser keeps the earlier pairs out of the check.
            Assert.Throws<ArgumentException>(() => new KeyValuePairParser(';', '=').Parse("key="));
        }

        [Fact]
        public void SearchTermMatcherTreatsStarAndPercentAsWildcards()
        {
            // '*' stands for any run of characters: the subject starts with 'Mey' and ends with
            // 'GmbH', so it matches.
            Assert.True(new SearchTermMatcher("Mey*GmbH").DoesMatchSearchTerm("Meyer Consulting GmbH"));
            // The lower-case pattern still matches a capitalised subject, so matching ignores
            // case, and '%' acts like '*'.
            Assert.True(new SearchTermMatcher("mey%").DoesMatchSearchTerm("Meyer"));
            // Both literal parts must be present: this subject ends in 'AG', not 'GmbH', so the
            // match fails.
            Assert.False(new SearchTermMatcher("Mey*GmbH").DoesMatchSearchTerm("Meyer AG"));
        }

        [Fact]
        public void CacheManagerClearEmptiesEveryCacheBuiltOnIt()
        {
            // All three caches are given the same manager, and that shared manager is how the
            // single Clear below reaches each of them.
            var cacheManager = new CacheManager();
            var keyValueCache = new KeyValueCache<string, int>(cacheManager);
            var singleValueCache = new SingleValueCache<string>(cacheManager);
            // The comparer makes membership case-insensitive, which the upper-case lookup below
            // relies on.
            var uniqueValueCache = new UniqueValueCache<string>(cacheManager, StringComparer.OrdinalIgnoreCase);

            keyValueCache["a"] = 1;
            // Assigning null still counts as set: IsSet records that a value was assigned, not
            // that it is non-null.
            singleValueCache.Value = null;
            uniqueValueCache.Add("Meyer");
            Assert.True(singleValueCache.IsSet);
            Assert.True(uniqueValueCache.Contains("MEYER"));

            // One Clear resets every cache built on this manager: the key-value cache drops to
            // zero entries, the single value returns to unset and the unique set forgets its
            // entry.
            cacheManager.Clear();

            Assert.Equal(0, keyValueCache.Count);
            Assert.False(singleValueCache.IsSet);
            Assert.False(uniqueValueCache.Contains("Meyer"));
        }

        [Fact]
        public void ScopedCachesAreFoundOnlyUnderTheTypesTheyWereStoredWith()
        {
            var cacheManager = new CacheManager();
            var cache = new List<string>();
            // The scope type and the value type together form the key; the list is stored under
            // IList<string>, not under its runtime type List<string>.
            cacheManager.SetScoped<VelreRaTests, IList<string>>(cache);

            Assert.True(cacheManager.TryGetScoped<VelreRaTests, IList<string>>(out var found));
            Assert.Same(cache, found);
            // Asking for List<string> finds nothing, so lookup needs the exact type argument used
            // when storing, not a related type.
            Assert.False(cacheManager.TryGetScoped<VelreRaTests, List<string>>(out _));
            Assert.False(cacheManager.TryGetScoped<string, IList<string>>(out _));

            // Storing null removes the entry, so TryGetScoped reports false rather than handing
            // back a null.
            cacheManager.SetScoped<VelreRaTests, IList<string>>(null);
            Assert.False(cacheManager.TryGetScoped<VelreRaTests, IList<string>>(out _));
        }

        [Fact]
        public async Task DelayedExecutorRunsOnceAfterTheLastRequestAndCancelStopsIt()
        {
            var runs = 0;
            // The action counts its runs with Interlocked because the executor may call it on
            // another thread; the assertions hold only while the 150 delay is well below the 1000
            // ms wait that follows.
            var executor = new DelayedExecutorFactory(new TimerFactory()).CreateDelayedExecutor(token =>
            {
                Interlocked.Increment(ref runs);
                return Task.CompletedTask;
            }, 150);

            executor.ExecuteDelayed();
            await Task.Delay(50);
            executor.ExecuteDelayed();
            executor.ExecuteDelayed();
            await Task.Delay(1000);
            // Three requests give one run: a new request replaces the pending one instead of
            // queueing a second run.
            Assert.Equal(1, runs);

            executor.ExecuteDelayed();
            // Cancel before the delay elapses drops the pending run, so the count is still one
            // after the 400 ms wait.
            executor.Cancel();
            await Task.Delay(400);
            Assert.Equal(1, runs);
        }

        [Fact]
        public async Task DelayedExecutorCancelReachesARunningAction()
        {
            var started = new TaskCompletionSource<CancellationToken>();
            // The action hands its token to the test and then waits until that token is cancelled,
            // so it stays running until Cancel.
            var executor = new DelayedExecutor(new TimerFactory(), async token =>
            {
                started.SetResult(token);
                await Task.Delay(Timeout.Infinite, token);
            }, 10);

            executor.ExecuteDelayed();
            var runningToken = await started.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.False(runningToken.IsCancellationRequested);

            executor.Cancel();
            // Cancel reaches the token of an action that is already running, and does so before
            // returning, with no await in between.
            Assert.True(runningToken.IsCancellationRequested);
        }

        [Fact]
        public async Task AsyncQueueRunsEntriesInOrderAndAFailureDoesNotStopTheRest()
        {
            var queue = new AsyncQueue();
            var order = new List<int>();
            var running = 0;
            var overlapped = false;

            // Each entry counts itself into running at the start and out before it ends; a count
            // above one at any start means two entries overlapped.
            Func<Task> Entry(int number, bool fail = false) => async () =>
            {
                if (Interlocked.Increment(ref running) > 1)
                    overlapped = true;
                await Task.Delay(20);
                lock (order)
                    order.Add(number);
                Interlocked.Decrement(ref running);
                // The throw comes after the number is recorded, so order still lists entry 2, and
                // the recorded entry 3 shows the failure did not stop the queue.
                if (fail)
                    throw new InvalidOperationException();
            };

            queue.Enqueue(Entry(1));
            queue.Enqueue(Entry(2, fail: true));
            queue.Enqueue(Entry(3));
            // ProcessAllAsync must not pass on entry 2's exception, or this await would throw and
            // fail the test.
            await queue.ProcessAllAsync().WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal(new[] { 1, 2, 3 }, order);
            Assert.False(overlapped);
        }

        [Fact]
        public async Task AsyncQueueRemoveAllDropsWaitingEntriesButKeepsTheQueueUsable()
        {
            var queue = new AsyncQueue();
            var started = new TaskCompletionSource<bool>();
            var release = new TaskCompletionSource<bool>();
            var ran = new List<string>();

            queue.Enqueue(async () =>
            {
                started.SetResult(true);
                await release.Task;
                lock (ran)
                    ran.Add("running");
            });
            // Waiting on started ensures the first entry is running, not merely queued, before the
            // second is added.
            await started.Task.WaitAsync(TimeSpan.FromSeconds(5));
            queue.Enqueue(() =>
            {
                lock (ran)
                    ran.Add("waiting");
                return Task.CompletedTask;
            });

            // RemoveAll drops only the waiting entry; the running one is released afterwards and
            // completes, so only "running" is recorded.
            queue.RemoveAll();
            release.SetResult(true);
            await queue.ProcessAllAsync().WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(new[] { "running" }, ran);

            queue.Enqueue(() =>
            {
                lock (ran)
                    ran.Add("later");
                return Task.CompletedTask;
            });
            // With nothing running, entries added after RemoveAll are processed as usual.
            await queue.ProcessAllAsync().WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(new[] { "running", "later" }, ran);

            // An entry enqueued after RemoveAll, while another still runs, is run too.
            var startedAgain = new TaskCompletionSource<bool>();
            var releaseAgain = new TaskCompletionSource<bool>();
            queue.Enqueue(async () =>
            {
                startedAgain.SetResult(true);
                await releaseAgain.Task;
            });
            await startedAgain.Task.WaitAsync(TimeSpan.FromSeconds(5));
            queue.RemoveAll();
            queue.Enqueue(() =>
            {
                lock (ran)
                    ran.Add("after");
                return Task.CompletedTask;
            });
            releaseAgain.SetResult(true);
            await queue.ProcessAllAsync().WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(new[] { "running", "later", "after" }, ran);
        }

        [Fact]
        public async Task AsyncTimerStartedRightAfterStopTicksAgain()
        {
            // Repeated makes the timer tick again after each action, at an interval of 10.
            var timer = new AsyncTimer { TimerInterval = 10, Repeated = true };
            var inAction = new TaskCompletionSource<bool>();
            var release = new TaskCompletionSource<bool>();
            var ticks = 0;
            timer.TimerAction += async () =>
            {
                // Only the first tick blocks, holding the timer inside its action while Stop and
                // Start are called.
                if (Interlocked.Increment(ref ticks) == 1)
                {
                    inAction.SetResult(true);
                    await release.Task;
                }
            };

            timer.Start();
            await inAction.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // Stop and then Start at once, while the first action still waits on release, must
            // leave the timer ticking.
            timer.Stop();
            timer.Start();
            release.SetResult(true);
            // Polls every 10 ms for up to about 5000 ms; Volatile.Read picks up increments made on
            // timer threads.
            for (var waited = 0; Volatile.Read(ref ticks) < 2 && waited < 5000; waited += 10)
                await Task.Delay(10);
            timer.Stop();

            Assert.True(ticks >= 2);
        }

        [Fact]
        public void TypeAssignabilityFollowsTheDirectionOfAssignment()
        {
            // The first argument is the target and the second the source: a string can be assigned
            // to object.
            Assert.Equal(TypeAssignability.Assignable, TypeAssignabilityChecker.GetTypeAssignability(typeof(object), typeof(string)));
            // Asked after the opposite pair, so a cache that mixes up the two keys would answer
            // Assignable here.
            Assert.Equal(TypeAssignability.NotAssignable, TypeAssignabilityChecker.GetTypeAssignability(typeof(string), typeof(object)));

            Assert.Equal(TypeAssignability.Assignable, TypeAssignabilityChecker.GetTypeAssignability(typeof(int?), typeof(int)));
            // An int? source into an int target gets its own result, and IsTypeAssignable below
            // reports that result as false.
            Assert.Equal(TypeAssignability.AssignableViaNullDefaulting, TypeAssignabilityChecker.GetTypeAssignability(typeof(int), typeof(int?)));
            Assert.False(TypeAssignabilityChecker.IsTypeAssignable(typeof(int), typeof(int?)));
            // A string target from an int? source is NotAssignable.
            Assert.Equal(TypeAssignability.NotAssignable, TypeAssignabilityChecker.GetTypeAssignability(typeof(string), typeof(int?)));

            // The cache is the process's: a form's lists read their fields on several threads at once (a cockpit's sections).
            Parallel.ForEach(typeof(string).Assembly.GetTypes(), type =>
                Assert.Equal(TypeAssignability.Assignable, TypeAssignabilityChecker.GetTypeAssignability(typeof(object), type)));
        }

        [Fact]
        public void VersionTrackerTokensSeeOnlyChangesOfTheirOwnObject()
        {
            // Each token created from this tracker follows the version of one key only.
            var tracker = new VersionTracker<string>();
            var tokenA = tracker.CreateToken("a");
            var tokenB = tracker.CreateToken("b");

            tracker.IncrementVersion("a");

            // HasChanges is true once and then false, since by default it stores the version it
            // has just seen.
            Assert.True(tokenA.HasChanges());
            Assert.False(tokenA.HasChanges());
            Assert.False(tokenB.HasChanges());

            // The non-generic tracker keeps one version shared by all its tokens.
            var globalTracker = new VersionTracker();
            var globalToken = globalTracker.CreateToken();
            globalTracker.IncrementVersion();
            // With updateVersionAutomatically false the change is reported but not stored, so the
            // next default call still reports it.
            Assert.True(globalToken.HasChanges(updateVersionAutomatically: false));
            Assert.True(globalToken.HasChanges());
            Assert.False(globalToken.HasChanges());
        }

        [Fact]
        public void DataObjectReportsFieldChangesWithTheOldValueOnlyWhereThereWasOne()
        {
            var dataObject = new DataObject("ADDRESS");
            var changes = new List<DataObjectFieldChange>();
            dataObject.FieldsChanged += (sender, eventArgs) => changes.AddRange(eventArgs.Changes);

            // The first set creates the field, so its change carries no old value.
            dataObject.SetField("NAME", "Meyer");
            dataObject.SetField("NAME", "Meier");
            dataObject.RemoveField("NAME");
            // Removing a field that is already gone raises no change, which is why four calls
            // yield three changes.
            dataObject.RemoveField("NAME");

            Assert.Equal(3, changes.Count);
            Assert.False(changes[0].HasOldValue);
            Assert.True(changes[1].HasOldValue);
            Assert.Equal("Meyer", changes[1].OldValue);
            Assert.True(changes[2].HasOldValue);
            Assert.Equal("Meier", changes[2].OldValue);
            Assert.All(changes, change => Assert.Equal("NAME", (string) change.FieldName));
            Assert.False(dataObject.ContainsField("NAME"));
        }
    }
}
